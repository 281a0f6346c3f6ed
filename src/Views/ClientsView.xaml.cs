using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// ClientsView.xaml 的交互
    /// </summary>
    public partial class ClientsView : Page
    {
        public ClientsView()
        {
            this.DataContext = new ClientsViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Every cell commit is forwarded to the view model command with no parameter.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ((ClientsViewModel)DataContext).CellEditEndingCommand.Execute(null);
        }

        /// <summary>
        /// Selects just the right-clicked row, so the menu acts on it.
        /// </summary>
        private void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dd = sender as DataGrid;
            // Walks up from the clicked element to its row. A click outside any row gives null and
            // leaves the event untouched.
            var tt = ItemsControl.ContainerFromElement(dd, e.OriginalSource as DependencyObject) as DataGridRow;
            if (tt != null)
            {
                dd.UnselectAll();
                tt.IsSelected = true;
                // Marks the event handled so it is not processed further.
                e.Handled = true;
            }
        }
    }
}
