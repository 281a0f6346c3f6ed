using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace Common.Models.UI
{
    /// <summary>
    /// Pad 界面的一级板块
    /// </summary>
    public class UIMainSectionModel : ObservableObject
    {
        /// <summary>
        /// A section starts enabled even before Create runs.
        /// </summary>
        private bool enable = true;

        /// <summary>
        /// Each new instance gets a fresh GUID as its identity.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 中文标题（Base64）
        /// </summary>
        public string TitleCN { get; set; }

        /// <summary>
        /// 英文标题（Base64）
        /// </summary>
        public string TitleEN { get; set; }

        public bool Enable
        {
            get => enable;
            set => SetProperty(ref enable, value);
        }

        /// <summary>
        /// 二级板块列表
        /// </summary>
        public ObservableCollection<UISubSectionModel> SubSectionList { get; set; } = new ObservableCollection<UISubSectionModel>();

        /// <summary>
        /// Both titles are stored as Base64 through Helper. Read them back with Helper.FromBase64,
        /// as GetCTitle does for the Chinese one.
        /// </summary>
        public void Create(int index, string titleCN, string titleEN)
        {
            Index = index;
            TitleCN = Helper.ToBase64(titleCN);
            TitleEN = Helper.ToBase64(titleEN);
            // Create also re-enables a section that was disabled.
            Enable = true;
        }

        /// <summary>
        /// 中文标题原文
        /// </summary>
        public string GetCTitle()
        {
            return Helper.FromBase64(TitleCN);
        }
    }
}
