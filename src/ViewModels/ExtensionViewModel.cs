using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Globalization;
using System.Windows.Data;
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

    /// <summary>
    /// Shows a loaded extension's name, or its description when the parameter is "desc".
    /// </summary>
    public class ExtensionInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            return parameter as string == "desc" ? ExtensionManager.Instance.GetDesc(value) : ExtensionManager.Instance.GetFuncName(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
