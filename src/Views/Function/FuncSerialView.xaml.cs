using ZalvaTec.ViewModels.Function;
using System.Windows;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncSerialView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncSerialView : Window
    {
        private FuncSerialViewModel viewModel;
        public FuncSerialView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            this.viewModel = new FuncSerialViewModel(ccm);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Switches the dialog to edit mode and checks the step's host in the client list.
        /// </summary>
        public void EditModel(FunctionSerialModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
