/*
 * Shows the console view model's paragraph in a rich text box and keeps the view scrolled to the
 * newest text.
 */
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ZalvaTec.Manager;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// ConsoleView.xaml 的交互
    /// </summary>
    public partial class ConsoleView : Page
    {
        private ConsoleViewModel viewModel = new ConsoleViewModel();
        public ConsoleView()
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
        
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The paragraph belongs to the view model and is added on load, so it holds any text
            // written before the page appeared.
            RTB.Document.Blocks.Add(viewModel.ConsoleParagraph);
            RTB.ScrollToEnd();
        }

        private void RTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Scrolls to the end on every text change, so new output stays in view.
            RTB.ScrollToEnd();
        }
    }
}
