using Common.Models.Client;
using System.Collections.ObjectModel;
using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机视频控制
    /// </summary>
    public class FunctionVideoModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号
        /// </summary>
        public enum ControlMode
        {
            /// <summary>
            /// Values are combo box indexes, so 3 means fast forward and 4 means rewind.
            /// </summary>
            VideoPlay = 0,
            VideoPause = 1,
            VideoStop = 2,

            /// <summary>
            /// 快进
            /// </summary>
            FBPlay = 3,

            /// <summary>
            /// 快退
            /// </summary>
            RFPlay = 4,
            VideoClose = 5,
            VideoPrev = 6,
            VideoNext = 7,
        }

        [IP]
        public string IP { get; set; }

        public long PlayerId { get; set; }

        public ControlMode VideoControlMode { get; set; }

        /// <summary>
        /// Null until assigned, because no instance is created here.
        /// </summary>
        public ClientVideoPlayModel VideoPlay { get; set; }

        /// <summary>
        /// Null until assigned, like VideoPlay.
        /// </summary>
        public ClientVideoPlayerModel VideoPlayer { get; set; }

        /// <summary>
        /// 快进/快退秒数
        /// </summary>
        public int FBDuration { get; set; }

        /// <summary>
        /// 仅在发送时填入项目的视频分组
        /// </summary>
        public ObservableCollection<ClientVideoGroupModel> VideoGroupList { get; set; }
    }
}
