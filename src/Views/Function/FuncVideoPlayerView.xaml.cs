/*
 * Page for the video player list. It sets its view model, clears any initial grid selection, and
 * blocks non-numeric characters typed into its text boxes.
 */
using Common.Models;
using ZalvaTec.ViewModels.Function;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoPlayerView : Page
    {
        public FuncVideoPlayerView()
        {
            this.DataContext = new FuncVideoPlayerViewModel();
            InitializeComponent();

            VideoPlayerGrid.UnselectAll();
        }

        #region 只允许输入数字

        /// <summary>
        /// 整数输入 允许输入负数
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text containing a character other than a digit or minus sign; a
            // minus is still accepted at any position, so "1-2" can be entered.
            Regex regex = new Regex(@"[^-0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// 整数输入0以上
        /// </summary>
        private void TextBox_PreviewTextInputNonNegative(object sender, TextCompositionEventArgs e)
        {
            // Digits only, so a typed "-" is rejected.
            Regex regex = new Regex(@"[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        #endregion
    }
}
