using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using ZalvaTec.Manager;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// View model of the extension page. The list is bound through the manager, which replaces it on
    /// every reload.
    /// </summary>
    public class ExtensionViewModel : ObservableObject
    {
        public ExtensionManager Manager => ExtensionManager.Instance;

        public ICommand ShowMainViewCommand { get; }

        public ExtensionViewModel()
        {
            ShowMainViewCommand = new RelayCommand<object>(OnShowMainViewCommand);
        }

        private void OnShowMainViewCommand(object extension)
        {
            if (extension != null)
            {
                ExtensionManager.Instance.ShowMainView(extension.GetType().FullName);
            }
        }
    }
}
