/*
 * Window for web function commands. It creates its view model from the command collection,
 * forwards EditModel to it, and shows the web and setting groups only for the Open control type.
 */
using Common.Models;
using Common.Models.Function;
using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncWebView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncWebView : Window
    {
        public FuncWebViewModel viewModel;
        public FuncWebView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            viewModel = new FuncWebViewModel(ccm);
            DataContext = viewModel;
        }

        public void EditModel(FunctionWebModel model)
        {
            viewModel.EditModel(model);
        }

        private void ControlCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both groups share one visibility, compared by index against ControlType, so the
            // combo box order must match the enum.
            WebGB.Visibility = SettingGB.Visibility = ControlCB.SelectedIndex == (int)FunctionWebModel.ControlType.Open ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
