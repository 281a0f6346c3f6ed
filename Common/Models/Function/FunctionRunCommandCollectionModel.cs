/*
 * Function step that calls another command set: the UUID identifies it, and the name only labels
 * it.
 */
namespace Common.Models.Function
{
    /// <summary>
    /// 调用另一个指令集
    /// </summary>
    public class FunctionRunCommandCollectionModel : FunctionBaseModel
    {
        public string CommandUUID { get; set; }

        /// <summary>
        /// 添加时的指令名，用于显示
        /// </summary>
        public string CommandName { get; set; }
    }
}
