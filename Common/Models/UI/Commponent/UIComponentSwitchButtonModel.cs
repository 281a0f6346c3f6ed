namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 插件创建的开关按钮
    /// </summary>
    public class UIComponentSwitchButtonModel : UIComponentBaseModel
    {
        /// <summary>
        /// 插件类型全名
        /// </summary>
        public string FullName { get; set; }

        public string IP { get; set; }

        /// <summary>
        /// 路数（数字字符串）
        /// </summary>
        public string Lu { get; set; }
    }
}
