/*
 * Window for volume function commands. It creates its view model from the command collection,
 * forwards EditModel to it, and hides the volume group while Mute is selected.
 */
using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;
using Common.Models.Function;
using Common.Models;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVolumeView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVolumeView : Window
    {
        private FuncVolumeViewModel viewModel;
        public FuncVolumeView(CommandCollectionModel ccm)
        {
            InitializeComponent();

            this.viewModel = new FuncVolumeViewModel(ccm);
            this.DataContext = viewModel;
        }

        public void EditModel(FunctionVolumeModel model)
        {
            viewModel.EditModel(model);
        }

        private void ControlCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is compared to the VolumeType value, so the item order must match the
            // enum; every index other than Mute shows the volume group.
            VolumeGB.Visibility = ControlCB.SelectedIndex == (int)FunctionVolumeModel.VolumeType.Mute ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
