namespace ZalvaTec.Models
{
    /// <summary>
    /// ActiveManager creates these with Valid true and Days from the serial. An entry with Valid
    /// false makes LocalActive reject that serial.
    /// </summary>
    public class TrialModel
    {
        /// <summary>
        /// 标记序列号的状态是否有效
        /// </summary>
        public bool Valid { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// 启动天数
        /// </summary>
        public int Days { get; set; }
    }
}
