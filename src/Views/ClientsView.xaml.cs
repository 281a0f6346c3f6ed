using System.Windows.Controls;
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

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ((ClientsViewModel)DataContext).CellEditEndingCommand.Execute(null);
        }
    }
}
