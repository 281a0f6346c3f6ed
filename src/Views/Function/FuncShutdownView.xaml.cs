using ZalvaTec.ViewModels.Function;
using System.Windows;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncShutdownView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncShutdownView : Window
    {
        private FuncShutdownViewModel viewModel;
        public FuncShutdownView(CommandCollectionModel ccm, FunctionBaseModel.FunctionType type)
        {
            InitializeComponent();

            // The FunctionType argument goes straight to the view model. The view itself does not
            // read it.
            this.viewModel = new FuncShutdownViewModel(ccm, type);
            this.DataContext = viewModel;
        }

        public void EditModel(FunctionClientModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
