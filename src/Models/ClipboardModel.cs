using System.Collections.Generic;

namespace ZalvaTec.Models
{
    /// <summary>
    /// 复制或剪切的功能，以 JSON 放在系统剪贴板上
    /// </summary>
    public class ClipboardModel
    {
        /// <summary>
        /// 每项是一个功能的 JSON 字符串
        /// </summary>
        public List<object> FunctionList { get; set; }

        /// <summary>
        /// 来源指令集的 UUID
        /// </summary>
        public string OriginalUUID { get; set; }

        public bool IsCut { get; set; }
    }
}
