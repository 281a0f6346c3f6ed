namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 主机按钮（开关机）
    /// </summary>
    public class UIComponentPowerButtonModel : UIComponentBaseModel
    {
        private string ip;
        private string macAddress;

        /// <summary>
        /// IP and MacAddress notify through SetProperty, so bound views refresh when either one
        /// changes.
        /// </summary>
        public string IP
        {
            get => ip;
            set => SetProperty(ref ip, value);
        }

        public string MacAddress
        {
            get => macAddress;
            set => SetProperty(ref macAddress, value);
        }
    }
}
