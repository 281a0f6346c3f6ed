namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 主机音量拖动条
    /// </summary>
    public class UIComponentVolumeButtonModel : UIComponentBaseModel
    {
        private string ip;

        /// <summary>
        /// IP raises change notification through SetProperty, so bound views refresh.
        /// </summary>
        public string IP
        {
            get => ip;
            set => SetProperty(ref ip, value);
        }
    }
}
