using Common.Models.UI;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace ZalvaTec.Models.UI
{
    /// <summary>
    /// 面板界面布局，保存在项目文件中，并以 IZUI 发送到 Pad 与网页
    /// </summary>
    public class UIModel : ObservableObject
    {
        /// <summary>
        /// 一级板块列表
        /// </summary>
        public ObservableCollection<UIMainSectionModel> MainSectionList { get; set; } = new ObservableCollection<UIMainSectionModel>();

        /// <summary>
        /// 中文标题（Base64）
        /// </summary>
        public string TitleCN { get; set; }

        /// <summary>
        /// 英文标题（Base64）
        /// </summary>
        public string TitleEN { get; set; }

        /// <summary>
        /// 布局版本，Pad 以 UPUI 报告的版本不同时重新同步
        /// </summary>
        public int Ver { get; set; }

        public int Spacing { get; set; }

        public int TopSpace { get; set; }

        public int LineSpace { get; set; }

        public int LeftMenuLineSpace { get; set; }

        /// <summary>
        /// 皮肤序号
        /// </summary>
        public int Skin { get; set; }
    }
}
