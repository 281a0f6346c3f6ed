/*
 * Gives the user two actions: open the extension folder in Explorer, or reload every plug-in
 * through ExtensionManager.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Common;
using ZalvaTec.Manager;

namespace ZalvaTec.Views
{
    /// <summary>
    /// ExtensionView.xaml 的交互
    /// </summary>
    public partial class ExtensionView : Page
    {
        public ExtensionView()
        {
            this.DataContext = new ViewModels.ExtensionViewModel();
            InitializeComponent();
        }

        private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // If the folder is missing, the first click only creates it; Explorer opens on a later
            // click.
            if (Directory.Exists(Helper.ExPath))
            {
                Process.Start("explorer.exe", Helper.ExPath);
            }
            else
            {
                Directory.CreateDirectory(Helper.ExPath);
            }
        }
        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            // Loads the plug-ins again from the extension folder, as reloaded by ExtensionManager.
            ExtensionManager.Instance.LoadAllPlugs();
        }
    }
}
