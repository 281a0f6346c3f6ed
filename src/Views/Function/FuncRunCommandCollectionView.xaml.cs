using ZalvaTec.ViewModels.Function;
using System.Windows;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncRunCommandCollectionView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncRunCommandCollectionView : Window
    {
        private FuncRunCommandCollectionViewModel viewModel;
        public FuncRunCommandCollectionView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            // Building the view model also builds the group copy, so each dialog starts with its
            // own selections cleared.
            this.viewModel = new FuncRunCommandCollectionViewModel(ccm);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Switches the dialog to edit mode and reselects the stored command set by UUID in the
        /// group copy.
        /// </summary>
        public void EditModel(FunctionRunCommandCollectionModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
