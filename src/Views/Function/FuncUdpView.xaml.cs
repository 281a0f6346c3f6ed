using ZalvaTec.ViewModels.Function;
using System.Windows;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncUdpView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncUdpView : Window
    {
        private FuncUdpViewModel viewModel;
        public FuncUdpView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            this.viewModel = new FuncUdpViewModel(ccm);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Switches the dialog to edit mode on a clone of the step, so save updates instead of
        /// adding.
        /// </summary>
        public void EditModel(FunctionUdpModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
