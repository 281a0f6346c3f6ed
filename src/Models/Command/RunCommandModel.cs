/*
 * Bundles one CommandCollectionModel with three flags, so they travel as one object: test run,
 * custom output, and whether it runs as a whole command collection. The constructor sets all four,
 * and each stays settable afterwards.
 */
using Common.Models;

namespace ZalvaTec.Models.Command
{
    /// <summary>
    /// 记录命令组中的每一条命令
    /// </summary>
    public class RunCommandModel
    {
        /// <summary>
        /// 待发状态
        /// </summary>
        public CommandCollectionModel CommandCollectionModel { get; set; }

        //发送状态，是否是测试，是否发送到服务器
        public bool IsTestRun { get; set; }

        /// <summary>
        /// 自定义输出
        /// </summary>
        public bool IsOutput { get; set; }

        /// <summary>
        /// 是否是命令组运行
        /// </summary>
        public bool IsRunCommandCollection { get; set; }

        public RunCommandModel(CommandCollectionModel model, bool isTestRun, bool isOutput, bool isRunCommandCollection)
        {
            this.CommandCollectionModel = model;
            this.IsTestRun = isTestRun;
            this.IsOutput = isOutput;
            this.IsRunCommandCollection = isRunCommandCollection;
        }
    }
}
