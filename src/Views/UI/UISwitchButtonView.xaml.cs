/*
 * Window for creating a switch button component. It passes the component list and a full-name
 * string to its view model, and it has no edit entry point.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UISwitchButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UISwitchButtonView : Window
    {
        UISwitchButtonViewModel viewModel;

        public UISwitchButtonView(ObservableCollection<object> componentList, string fullName)
        {
            viewModel = new UISwitchButtonViewModel(componentList, fullName);
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
