namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// 指令按钮，点击执行指令
    /// </summary>
    public class UIComponentTitleButtonModel : UIComponentBaseModel
    {
        private string command;

        /// <summary>
        /// 指令名
        /// </summary>
        public string Command
        {
            get => command;
            set => SetProperty(ref command, value);
        }

        /// <summary>
        /// 另起一行
        /// </summary>
        public bool NewLine { get; set; }

        /// <summary>
        /// 执行前提示确认
        /// </summary>
        public bool ShowAlert { get; set; }

        /// <summary>
        /// Unlike Command, these size and position values raise no change notification when set,
        /// and neither do NewLine and ShowAlert.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
