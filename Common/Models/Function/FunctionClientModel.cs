namespace Common.Models.Function
{
    /// <summary>
    /// 主机唤醒、关机、重启
    /// </summary>
    public class FunctionClientModel : FunctionBaseModel
    {
        public FunctionClientModel()
        {
        }

        /// <summary>
        /// Sets only the IP and the type; MacAddress stays null, IsAllClient stays false, and the
        /// type is not checked.
        /// </summary>
        public FunctionClientModel(string ip, FunctionType type)
        {
            IP = ip;
            FType = type;
        }

        public string IP { get; set; }

        public string MacAddress { get; set; }

        /// <summary>
        /// 对所有主机执行
        /// </summary>
        public bool IsAllClient { get; set; }
    }
}
