namespace ZalvaTec.Models
{
    /// <summary>
    /// All values are null until set.
    /// </summary>
    public class testModel
    {
        public string UUID { get; set; }
        /// <summary>
        /// 运行的组
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 运行的命令
        /// </summary>
        public string CommandName { get; set; }
    }
}
