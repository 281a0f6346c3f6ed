/*
 * Window for adding or editing a UDP button component. The view model is created over the
 * component list, and EditModel loads an existing component into it.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIUdpButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIUdpButtonView : Window
    {
        /// <summary>
        /// Kept in a field so that EditModel can reach the same instance that serves as
        /// DataContext.
        /// </summary>
        private UIUdpButtonViewModel viewModel;

        public UIUdpButtonView(ObservableCollection<object> componentList)
        {
            viewModel = new UIUdpButtonViewModel(componentList);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(object obj)
        {
            viewModel.EditModel(obj);
        }
    }
}
