namespace Common.Models.UI
{
    /// <summary>
    /// 发送到 Pad 的 Logo（LOGO）
    /// </summary>
    public class UILogoModel
    {
        /// <summary>
        /// PNG 的 Base64
        /// </summary>
        public string Content { get; set; }
    }
}
