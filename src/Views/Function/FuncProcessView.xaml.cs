using ZalvaTec.ViewModels.Function;
using System.Windows;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncProcessView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncProcessView : Window
    {
        private FuncProcessViewModel viewModel;
        public FuncProcessView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            this.viewModel = new FuncProcessViewModel(ccm);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Switches the dialog to edit mode. The view model works on a clone, and save updates the
        /// stored step.
        /// </summary>
        public void EditModel(FunctionProcessModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
