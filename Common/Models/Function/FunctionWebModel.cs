using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 主机浏览器控制
    /// </summary>
    public class FunctionWebModel : FunctionBaseModel
    {
        /// <summary>
        /// 值为下拉框序号
        /// </summary>
        public enum ControlType
        {
            Open = 0,
            Close = 1,
        }

        [IP]
        public string IP { get; set; }

        public string Url { get; set; }

        public ControlType Control { get; set; }

        /// <summary>
        /// Starts non-null with zero size until set.
        /// </summary>
        public WindowRectModel WebBrowser { get; set; } = new WindowRectModel();
    }
}
