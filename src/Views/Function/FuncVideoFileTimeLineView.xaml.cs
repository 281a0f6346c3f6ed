/*
 * Dialog window that edits one video timeline command. The view model is built from the given
 * video model and bound as DataContext, and EditModel loads an existing command into it. Picker
 * changes are copied into the view model's VTime, and a text-input filter blocks non-digit
 * characters.
 */
using ZalvaTec.Manager;
using ZalvaTec.ViewModels.Function;
using Common.Models.Client;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoFileTimeLineView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoFileTimeLineView : Window
    {
        FuncVideoFileTimeLineViewModel viewModel;

        public FuncVideoFileTimeLineView(ClientVideoModel model)
        {
            viewModel = new FuncVideoFileTimeLineViewModel(model);
            this.DataContext = viewModel;
            InitializeComponent();
            // This runs after InitializeComponent so the picker exists. EditModel later replaces
            // this value with the edited command's own time.
            dateTimePicker.Value = new DateTime(1981, 9, 7, 0, 0, 0);
        }

        public void EditModel(ClientVideoTimelineCommandModel model)
        {
            // A null model leaves the window in its new-command state.
            if (model != null)
            {
                viewModel.EditModel(model);
                dateTimePicker.Value = model.VTime;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the input when it contains any non-digit: "7"
            // passes, while "a" or "-" is blocked.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            viewModel.Model.VTime = dateTimePicker.Value;
        }
    }
}
