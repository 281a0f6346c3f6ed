/*
 * Window for adding or editing a volume button component. EditModel forwards an existing component
 * to the view model. Double-clicking a client row sends that item to CheckCommand.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIVolumeButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIVolumeButtonView : Window
    {
        UIVolumeButtonViewModel viewModel;

        public UIVolumeButtonView(ObservableCollection<object> list)
        {
            viewModel = new UIVolumeButtonViewModel(list);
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
            // Rows are only acted on when one is selected, so double-clicking empty grid space
            // does nothing.
            if (item != null) viewModel.CheckCommand.Execute(item);
        }

    }
}
