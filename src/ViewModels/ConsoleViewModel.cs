using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Documents;
using ZalvaTec.Manager;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// View model of the console page: hands the view the one log paragraph that DebugManager writes to.
    /// </summary>
    public class ConsoleViewModel : ObservableObject
    {
        public Paragraph ConsoleParagraph => DebugManager.Instance.ConsoleParagraph;
    }
}
