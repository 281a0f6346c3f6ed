namespace Common.Models.Function
{
    /// <summary>
    /// 主机上打开的窗口位置与大小
    /// </summary>
    public class WindowRectModel
    {
        /// <summary>
        /// All fields default to zero and are not range-checked.
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// 置顶
        /// </summary>
        public bool TopMost { get; set; }
    }
}
