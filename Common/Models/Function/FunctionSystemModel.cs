namespace Common.Models.Function
{
    /// <summary>
    /// 主机系统控制
    /// </summary>
    public class FunctionSystemModel : FunctionBaseModel
    {
        public enum SystemMode
        {
            /// <summary>
            /// 不发送
            /// </summary>
            Free = 0,

            /// <summary>
            /// 显示/隐藏任务栏
            /// </summary>
            ShowHideWnd = 1,
        }

        /// <summary>
        /// Leaves FType at WakeUp (0); only the other constructor sets SystemControl.
        /// </summary>
        public FunctionSystemModel()
        {
        }

        public FunctionSystemModel(string ip, SystemMode mode)
        {
            FType = FunctionType.SystemControl;
            IP = ip;
            Mode = mode;
        }

        public string IP { get; set; }

        public SystemMode Mode { get; set; }
    }
}
