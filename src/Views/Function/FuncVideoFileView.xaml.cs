using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoFileView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoFileView : Page
    {
        private readonly FuncVideoFileViewModel viewModel;

        public FuncVideoFileView()
        {
            viewModel = new FuncVideoFileViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        private void VideoDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.VSelectionChangedCommand.Execute(sender);
            // A file grid's change stays out of the group grid around it.
            e.Handled = true;
        }

        /// <summary>
        /// Right-click selects the file under the pointer, so the menu acts on that file.
        /// </summary>
        private void VideoDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null)
            {
                dataGrid.UnselectAll();
                row.IsSelected = true;
                e.Handled = true;
            }
        }

        private void VideoMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The move menu lists the groups as they are now, when the grid under it has a file selected.
            if (((sender as ContextMenu).PlacementTarget as DataGrid)?.SelectedItem != null)
            {
                viewModel.OpenVideoMenuCommand.Execute(null);
            }
        }
    }
}
