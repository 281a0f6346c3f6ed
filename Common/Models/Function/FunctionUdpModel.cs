using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// UDP/TCP 发送（FType 区分）
    /// </summary>
    public class FunctionUdpModel : FunctionBaseModel
    {
        [IP]
        public string IP { get; set; }

        [Port]
        public int Port { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Content 为16进制
        /// </summary>
        public bool IsHex { get; set; }
    }
}
