namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 网络唤醒按钮
    /// </summary>
    public class UIComponentWakeupButtonModel : UIComponentBaseModel
    {
        /// <summary>
        /// IP and Mac are plain auto-properties and raise no change notification.
        /// </summary>
        public string IP { get; set; }

        public string Mac { get; set; }
    }
}
