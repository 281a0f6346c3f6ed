using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机 PPT 控制
    /// </summary>
    public class FunctionPPTModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号：播放/上一页/下一页/前置/关闭/首页/末页
        /// </summary>
        public enum ControlType
        {
            /// <summary>
            /// Values are combo box indexes, so reordering them changes the meaning of saved files.
            /// </summary>
            Open = 0,
            Prev = 1,
            Next = 2,
            Top = 3,
            Close = 4,
            Start = 5,
            End = 6,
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

        /// <summary>
        /// Starts non-null with all fields zero until set.
        /// </summary>
        public WindowRectModel PPTViewer { get; set; } = new WindowRectModel();
    }
}
