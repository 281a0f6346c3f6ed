namespace Common.Models.UI
{
    /// <summary>
    /// Pad 上报的界面版本（UPUI）
    /// </summary>
    public class UIVerModel
    {
        public int Ver { get; set; }
    }
}
