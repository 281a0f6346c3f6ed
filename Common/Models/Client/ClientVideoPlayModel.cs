using CommunityToolkit.Mvvm.ComponentModel;

namespace Common.Models.Client
{
    /// <summary>
    /// 视频播放设置：播放的文件与模式，及播放结束后接着播放的文件
    /// </summary>
    public class ClientVideoPlayModel : ObservableObject
    {
        /// <summary>
        /// 播放模式，值为下拉框序号
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// 单个循环
            /// </summary>
            Loop = 0,

            /// <summary>
            /// 组循环
            /// </summary>
            GroupLoop = 1,

            /// <summary>
            /// 不循环
            /// </summary>
            Once = 2,

            /// <summary>
            /// 事件：播放一次后接着播放结束视频
            /// </summary>
            Timing = 3,
            /// <summary>
            /// PlayOnce is an alias of Timing, so both names mean 3.
            /// </summary>
            PlayOnce = Timing,

            /// <summary>
            /// 组事件：需要结束视频
            /// </summary>
            LoopPlay = 4,
        }

        private string videoUUID;
        private string endPlayVideoUUID;

        public string VideoUUID
        {
            get => videoUUID;
            set => SetProperty(ref videoUUID, value);
        }

        /// <summary>
        /// 播放结束后播放的视频
        /// </summary>
        public string EndPlayVideoUUID
        {
            get => endPlayVideoUUID;
            set => SetProperty(ref endPlayVideoUUID, value);
        }

        /// <summary>
        /// Stored as the combo box index, so reordering either the list or the values changes the
        /// meaning of saved modes.
        /// </summary>
        public Mode PlayMode { get; set; }

        /// <summary>
        /// The mode for EndPlayVideoUUID, which Timing and LoopPlay play after the main video.
        /// </summary>
        public Mode EndPlayMode { get; set; }
    }
}
