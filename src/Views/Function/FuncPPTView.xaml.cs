using Common.Models;
using Common.Models.Function;
using ZalvaTec.ViewModels.Function;
using System.Windows;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncPPTView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncPPTView : Window
    {
        private FuncPPTViewModel viewModel;

        public FuncPPTView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            // The view model is assigned after InitializeComponent, so bindings resolve once
            // DataContext arrives.
            viewModel = new FuncPPTViewModel(ccm);
            DataContext = viewModel;
        }

        public void EditModel(FunctionPPTModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
