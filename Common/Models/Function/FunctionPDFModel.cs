using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机 PDF 控制
    /// </summary>
    public class FunctionPDFModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号：打开/上一页/下一页/首页/末页
        /// </summary>
        public enum ControlType
        {
            Open = 0,
            Prev = 1,
            Next = 2,

            /// <summary>
            /// 首页
            /// </summary>
            Share = 3,

            /// <summary>
            /// 末页
            /// </summary>
            Stop = 4,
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

        /// <summary>
        /// 主机从此 Web 端口取文件
        /// </summary>
        public int WebPort { get; set; }

        public ControlType Control { get; set; }

        public WindowRectModel PDFViewer { get; set; } = new WindowRectModel();
    }
}
