using Common.Models;
using Common.Models.Function;

namespace ZalvaTec.Models.Command
{
    /// <summary>
    /// 记录命令组中的每一条命令
    /// </summary>
    public class RunFunctionModel
    {
        /// <summary>
        /// 待发状态
        /// </summary>
        public object FunctioinModel { get; set; }

        //发送状态，是否是测试，是否发送到服务器
        public bool IsTestRun { get; set; }

        /// <summary>
        /// 自定义输出
        /// </summary>
        public bool IsOutput { get; set; }

        /// <summary>
        /// 函数名称
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="functioinModel">函数</param>
        /// <param name="isTestRun">测试模式</param>
        /// <param name="isOutput">是否输出</param>
        /// <param name="cmdName">命令名称</param>
        public RunFunctionModel(object functioinModel, bool isTestRun, bool isOutput, string cmdName)
        {
            // The function model is typed as object, so consumers must cast it to the concrete
            // type they expect.
            this.FunctioinModel = functioinModel;
            this.IsTestRun = isTestRun;
            this.IsOutput = isOutput;
            this.CommandName = cmdName;
        }
    }
}
