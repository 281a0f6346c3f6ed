/*
 * Window for adding or editing a power button component over the given list. EditModel forwards an
 * existing component to the view model. Double-clicking a client row passes that row's item to
 * CheckCommand.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIPowerButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIPowerButtonView : Window
    {
        UIPowerButtonViewModel viewModel;

        public UIPowerButtonView(ObservableCollection<object> list)
        {
            viewModel = new UIPowerButtonViewModel(list);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(object componentObj)
        {
            viewModel.EditModel(componentObj);
        }

        private void ClientDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((DataGrid)sender).SelectedItem;
            // With nothing selected, such as after a double-click on the header or empty area, no
            // command runs.
            if (item != null) viewModel.CheckCommand.Execute(item);
        }

    }
}
