using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace Common.Models.UI
{
    /// <summary>
    /// Pad 界面的二级板块，包含组件列表
    /// </summary>
    public class UISubSectionModel : ObservableObject, ICloneable
    {
        private bool enable = true;

        /// <summary>
        /// This is a fresh GUID per instance. Clone overwrites it with the serialized value, so a
        /// clone keeps the source's UUID.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 标题（Base64）
        /// </summary>
        [Required(ErrorMessage = "请输入【标题】")]
        public string Title { get; set; }

        public bool Enable
        {
            get => enable;
            set => SetProperty(ref enable, value);
        }

        /// <summary>
        /// 组件列表，项为组件 Model 或 JObject
        /// </summary>
        public ObservableCollection<object> ComponentList { get; set; } = new ObservableCollection<object>();

        public void Create(string title)
        {
            // Title holds Base64, so the Required check only sees whether this encoded value is
            // present.
            Title = Helper.ToBase64(title);
            Enable = true;
        }

        /// <summary>
        /// This is a deep copy made by a JSON round trip. Unless type names are written, object
        /// items in ComponentList come back as JObject.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<UISubSectionModel>(JsonConvert.SerializeObject(this));
        }
    }
}
