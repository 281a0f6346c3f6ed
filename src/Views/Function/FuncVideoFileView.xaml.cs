using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;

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

        private void VideoMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The move menu lists the groups as they are now, once a file has been selected.
            if (viewModel.CurClientVideoModel != null)
            {
                viewModel.OpenVideoMenuCommand.Execute(null);
            }
        }
    }
}
