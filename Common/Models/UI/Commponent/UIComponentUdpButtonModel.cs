namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// UDP 发送按钮
    /// </summary>
    public class UIComponentUdpButtonModel : UIComponentBaseModel
    {
        /// <summary>
        /// These are plain auto-properties, so changing IP, Port or Content raises no notification.
        /// </summary>
        public string IP { get; set; }

        public int Port { get; set; }

        public string Content { get; set; }
    }
}
