namespace Common.Models.Client
{
    /// <summary>
    /// 主机上报的音量（VOLM）
    /// </summary>
    public class ClientVolumeModel
    {
        public string IP { get; set; }

        /// <summary>
        /// Unsigned, the same type as ClientModel.Volume.
        /// </summary>
        public uint Volume { get; set; }
    }
}
