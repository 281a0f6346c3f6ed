namespace Common.Models.Function
{
    /// <summary>
    /// 插件功能，由插件创建与执行
    /// </summary>
    public class FunctionExtensionModel : FunctionBaseModel
    {
        public FunctionExtensionModel()
        {
            // Set in the constructor, so deserialized instances also start as ExtensionFunction
            // before the saved values are applied.
            FType = FunctionType.ExtensionFunction;
        }

        /// <summary>
        /// 插件类型全名
        /// </summary>
        public string FullName { get; set; }
    }
}
