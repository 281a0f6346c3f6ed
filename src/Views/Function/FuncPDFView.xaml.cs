using Common.Models;
using Common.Models.Function;
using ZalvaTec.ViewModels.Function;
using System.Windows;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncPDFView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncPDFView : Window
    {
        private FuncPDFViewModel viewModel;

        public FuncPDFView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            // The view model is assigned after InitializeComponent, so bindings resolve once
            // DataContext arrives.
            viewModel = new FuncPDFViewModel(ccm);
            DataContext = viewModel;
        }

        public void EditModel(FunctionPDFModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
