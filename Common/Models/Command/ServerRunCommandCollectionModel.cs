namespace Common.Models.Command
{
    /// <summary>
    /// 客户端请求执行指令（SERV）
    /// </summary>
    public class ServerRunCommandCollectionModel
    {
        public string CommandName { get; set; }

        /// <summary>
        /// 是否回复执行结果
        /// </summary>
        public bool IsResponse { get; set; }

        /// <summary>
        /// 原样放入回复
        /// </summary>
        public long Tag { get; set; }
    }
}
