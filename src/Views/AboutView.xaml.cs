using System.Windows;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// AboutView.xaml 的交互
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            // DataContext is set before InitializeComponent, so bindings resolve against it as the
            // XAML loads.
            this.DataContext = new AboutViewModel();
            InitializeComponent();
        }
    }
}
