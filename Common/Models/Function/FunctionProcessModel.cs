using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机上的程序控制
    /// </summary>
    public class FunctionProcessModel : FunctionBaseModel
    {
        public enum ProcessType
        {
            Open = 0,
            Close = 1,

            /// <summary>
            /// 按关键字关闭进程
            /// </summary>
            CloseKeyword = 2,
        }

        [IP]
        public string IP { get; set; }

        public ProcessType Control { get; set; }

        /// <summary>
        /// 进程关键字（CloseKeyword）
        /// </summary>
        public string KeyName { get; set; }

        /// <summary>
        /// 程序路径（UTF-8）
        /// </summary>
        public byte[] ExePath { get; set; }

        public static string GetProcessString(ProcessType type)
        {
            switch (type)
            {
                case ProcessType.Open:
                    return "打开程序";
                case ProcessType.Close:
                    return "关闭程序";
                // Any value other than Open or Close, including an undefined number, gets the
                // keyword-close text.
                default:
                    return "关闭关键字进程";
            }
        }
    }
}
