namespace Common.Models.Response
{
    /// <summary>
    /// 插件开关状态，以 SWSW 发送到 Pad
    /// </summary>
    public class RSwitchStatusModel
    {
        /// <summary>
        /// 插件类型全名
        /// </summary>
        public string FullName { get; set; }

        public string IP { get; set; }

        public string Status { get; set; }

        public bool Connected { get; set; }
    }
}
