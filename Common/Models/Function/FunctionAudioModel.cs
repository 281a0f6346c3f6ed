using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机音频控制
    /// </summary>
    public class FunctionAudioModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号：播放/停止/循环播放
        /// </summary>
        public enum ControlType
        {
            Play = 0,
            Stop = 1,
            Loop = 2,
        }

        private string filePath;

        [IP]
        public string IP { get; set; }

        /// <summary>
        /// 相对 resources 的路径（Base64）
        /// </summary>
        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public ControlType Control { get; set; }
    }
}
