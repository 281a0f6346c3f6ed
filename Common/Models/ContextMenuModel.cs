using System.Windows.Input;

namespace Common.Models
{
    /// <summary>
    /// 右键菜单项
    /// </summary>
    public class ContextMenuModel
    {
        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public ICommand Command { get; set; }

        public object Tag { get; set; }
    }
}
