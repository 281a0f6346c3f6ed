using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// SettingsView.xaml 的交互
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            // The setting view model becomes DataContext before the XAML is built, so its bindings
            // attach on load.
            var viewModel = new SettingViewModel();
            this.DataContext = viewModel;
            InitializeComponent();

            // The WinForms picker takes no WPF binding: it shows and edits the reboot time by hand.
            dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dateTimePicker.ShowUpDown = true;
            dateTimePicker.Value = viewModel.Model.RebootTime;
            dateTimePicker.ValueChanged += (s, e) => viewModel.Model.RebootTime = dateTimePicker.Value;
        }
    }
}
