using Common.Models;
using Common.Models.Function;
using ZalvaTec.ViewModels.Function;
using System.Windows;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncAudioView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncAudioView : Window
    {
        private FuncAudioViewModel viewModel;

        public FuncAudioView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            // The view model is assigned after InitializeComponent, so bindings resolve once
            // DataContext arrives.
            viewModel = new FuncAudioViewModel(ccm);
            DataContext = viewModel;
        }

        public void EditModel(FunctionAudioModel model)
        {
            viewModel.EditModel(model);
        }
    }
}
