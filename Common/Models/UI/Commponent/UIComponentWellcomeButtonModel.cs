namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 输入框，保存并发送文本
    /// </summary>
    public class UIComponentWellcomeButtonModel : UIComponentBaseModel
    {
        /// <summary>
        /// All four values are plain auto-properties and raise no change notification.
        /// </summary>
        public string IP { get; set; }

        public int Port { get; set; }

        public int TextViewWidth { get; set; }

        public int TextViewHeight { get; set; }
    }
}
