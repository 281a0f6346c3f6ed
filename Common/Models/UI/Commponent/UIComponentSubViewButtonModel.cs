using System.Collections.ObjectModel;

namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 子视图按钮，点击打开包含子组件的视图
    /// </summary>
    public class UIComponentSubViewButtonModel : UIComponentBaseModel
    {
        /// <summary>
        /// 子视图标题（Base64）
        /// </summary>
        public string ViewTitle { get; set; }

        /// <summary>
        /// 子组件列表，项为组件 Model 或 JObject
        /// </summary>
        public ObservableCollection<object> ComponentList { get; set; } = new ObservableCollection<object>();
    }
}
