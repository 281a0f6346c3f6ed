namespace ZalvaTec.Models.Response
{
    public class ResponseModel
    {
        /// <summary>
        /// The underlying values are explicit ints. Renumbering changes what any stored or
        /// transmitted code means.
        /// </summary>
        public enum Code : int
        {
            /// <summary>
            /// 调用成功执行
            /// </summary>
            Success = 0,

            /// <summary>
            /// 未知错误
            /// </summary>
            Unkown = 1,

            /// <summary>
            /// 命令组不能重复运行
            /// </summary>
            CanNotRepeatRun = 2,

            /// <summary>
            /// 独占方式命令组需等待运行完成
            /// </summary>
            CanNotRunNeedFinish = 3,


            /// <summary>
            /// 需激活后运行
            /// </summary>
            CanNotRunNeedActived = 4,
        }

        public Code ResponseCode { get; set; }

        public long Tag { get; set; }

        public string ResponseContent { get; set; }
    }
}
