using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace Common.Models.Client
{
    /// <summary>
    /// 视频文件
    /// </summary>
    public class ClientVideoModel : ObservableObject
    {
        /// <summary>
        /// UTF-8 bytes, so decode them before comparing with a path string. Only assigning a new
        /// array raises a notification.
        /// </summary>
        private byte[] fileName;
        private bool isSelected;

        public string UUID { get; set; }

        /// <summary>
        /// 相对 resources 的路径（UTF-8）
        /// </summary>
        public byte[] FileName
        {
            get => fileName;
            set => SetProperty(ref fileName, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// 时间轴事件
        /// </summary>
        public ObservableCollection<ClientVideoTimelineCommandModel> VideoTimelineCommandList { get; set; } = new ObservableCollection<ClientVideoTimelineCommandModel>();
    }
}
