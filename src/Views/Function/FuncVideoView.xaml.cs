/*
 * Window that hosts the video function page in its frame. It creates the page with the command
 * collection and itself as owner, and forwards EditModel to the page.
 */
using Common.Models;
using Common.Models.Function;
using ZalvaTec.Manager;
using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoView : Window
    {
        private FuncVideoMainView videoMainView;
        public FuncVideoView(CommandCollectionModel ccm)
        {
            // Runs first because MainFrame must exist before the page can be navigated to.
            InitializeComponent();
            videoMainView = new FuncVideoMainView(ccm,this);
            MainFrame.Navigate(videoMainView);
        }

        public void EditModel(FunctionVideoModel model)
        {
            videoMainView.EditModel(model);
        }
    }
}
