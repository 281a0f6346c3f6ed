using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace Common.Models.Client
{
    /// <summary>
    /// 视频文件分组
    /// </summary>
    public class ClientVideoGroupModel : ObservableObject
    {
        /// <summary>
        /// Kept as UTF-8 bytes. SetProperty compares the array reference, so changing bytes in
        /// place raises no change notification; assign a new array instead.
        /// </summary>
        private byte[] name;
        private Visibility isVisibility;

        public long Id { get; set; }

        /// <summary>
        /// 组名（UTF-8）
        /// </summary>
        public byte[] Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// 组内文件列表展开或收起
        /// </summary>
        public Visibility IsVisibility
        {
            get => isVisibility;
            set => SetProperty(ref isVisibility, value);
        }

        /// <summary>
        /// Starts empty, so a new group never has a null list.
        /// </summary>
        public ObservableCollection<ClientVideoModel> VideoList { get; set; } = new ObservableCollection<ClientVideoModel>();
    }
}
