using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机音量控制
    /// </summary>
    public class FunctionVolumeModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号
        /// </summary>
        public enum VolumeType
        {
            Increase = 0,
            Decrease = 1,
            Mute = 2,
            Set = 3,
        }

        public FunctionVolumeModel()
        {
        }

        /// <summary>
        /// Sets FType to VolumeSetting; the parameterless constructor leaves it at WakeUp (0).
        /// </summary>
        public FunctionVolumeModel(string ip, VolumeType type, uint volume)
        {
            FType = FunctionType.VolumeSetting;
            IP = ip;
            Type = type;
            Value = volume;
        }

        [IP]
        public string IP { get; set; }

        public VolumeType Type { get; set; }

        /// <summary>
        /// Unsigned, so a negative level cannot be stored.
        /// </summary>
        public uint Value { get; set; }
    }
}
