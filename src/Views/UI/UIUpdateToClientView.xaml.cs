/*
 * Window whose DataContext is a new UIUpdateToClientViewModel. All behaviour lives in that view
 * model and the XAML bindings.
 */
using ZalvaTec.ViewModels.UI;
using System.Windows;
using System.Windows.Controls;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIUpdateToClientView.xaml 的交互逻辑
    /// </summary>
    public partial class UIUpdateToClientView : Window
    {
        public UIUpdateToClientView()
        {
            this.DataContext = new UIUpdateToClientViewModel();
            InitializeComponent();
        }
    }
}
