/*
 * Page that edits a video function command. It builds its view model from the command collection
 * and the owning window, forwards EditModel to it, and toggles which option groups are visible as
 * combo-box selections change. Group and event-group selections reach view model commands only
 * when the user makes them.
 */
using Common.Models;
using ZalvaTec.Models;
using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;
using static Common.Models.Function.FunctionVideoModel;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoMainView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoMainView : Page
    {
        public FuncVideoMainViewModel viewModel;
        public FuncVideoMainView(CommandCollectionModel ccm, Window window)
        {
            viewModel = new FuncVideoMainViewModel(ccm, window);
            DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(Common.Models.Function.FunctionVideoModel model)
        {
            viewModel.EditModel(model);
        }

        private void ControlCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 播放前进退后
            ForwardBackGB.Visibility = Visibility.Collapsed;
            // 新建播放ID
            VideoIdGB.Visibility = Visibility.Collapsed;
            // 播放选项
            ModeGB.Visibility = Visibility.Collapsed;

            // SelectedIndex is compared to ControlMode values, so the combo box items must follow
            // the enum order. FBPlay and RFPlay show the forward/back options, VideoPlay shows the
            // ID and mode options, and any other index leaves all three groups hidden.
            if (ControlCB.SelectedIndex == (int)ControlMode.FBPlay || ControlCB.SelectedIndex == (int)ControlMode.RFPlay)
            {
                ForwardBackGB.Visibility = Visibility.Visible;
            }
            else if(ControlCB.SelectedIndex == (int)ControlMode.VideoPlay)
            {
                VideoIdGB.Visibility = Visibility.Visible;

                ModeGB.Visibility = Visibility.Visible;
            }
        }

        private void ModeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //连续播放
            ContinuePlayGB.Visibility = Visibility.Collapsed;

            // Indexes 0 to 2 keep the continue-play group hidden; 3 or higher shows it.
            if (ModeCB.SelectedIndex > 2)
            {
                ContinuePlayGB.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only the user's choice of group clears the chosen file; EditModel setting GroupId keeps it.
        /// </summary>
        private void GroupCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            // A negative index, meaning no selection, is ignored as well as changes made while the
            // combo box is neither open nor focused.
            if (cb.SelectedIndex >= 0 && (cb.IsDropDownOpen || cb.IsKeyboardFocusWithin))
            {
                viewModel.GroupSelectionChangedCommand.Execute(cb.SelectedIndex);
            }
        }

        private void EventGroupCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            // Uses the same user-interaction check as the group combo box, but forwards to the
            // event-group command.
            if (cb.SelectedIndex >= 0 && (cb.IsDropDownOpen || cb.IsKeyboardFocusWithin))
            {
                viewModel.EventGroupSelectionChangedCommand.Execute(cb.SelectedIndex);
            }
        }
    }
}
