using System.Windows;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// ActiveView.xaml 的交互
    /// </summary>
    public partial class ActiveView : Window
    {
        public ActiveView()
        {
            // DataContext is set before InitializeComponent, so bindings resolve against it as the
            // XAML loads.
            this.DataContext = new ActiveViewModel();
            InitializeComponent();
        }
    }
}
