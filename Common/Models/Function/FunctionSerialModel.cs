using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 经主机串口发送
    /// </summary>
    public class FunctionSerialModel : FunctionBaseModel
    {
        [IP]
        public string IP { get; set; }

        /// <summary>
        /// 串口名，如 COM1
        /// </summary>
        public string PortName { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Content 为16进制
        /// </summary>
        public bool IsHex { get; set; }
    }
}
