using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.Manager;
using ZalvaTec.ViewModels;
using ZalvaTec.Views.Function;

namespace ZalvaTec
{
    /// <summary>
    /// MainWindow.xaml 的交互
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The video-file page reads the project's groups when built, so it is built again for
            // another project.
            ProjectManager.Instance.OnLoadFromFileSuccess += fn =>
            {
                if (VideoFileFrame.Content != null)
                {
                    VideoFileFrame.Content = new FuncVideoFileView();
                }
            };
        }

        /// <summary>
        /// Closing goes through QuitApp, which asks first. It runs after this handler has cancelled
        /// the close; when QuitApp shuts the application down, the windows close again and the call
        /// queued then is dropped with the dispatcher, so the question is not asked twice.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Dispatcher.BeginInvoke(new Action(((MainWindowViewModel)DataContext).QuitApp));
        }

        /// <summary>
        /// The pages stay loaded and are only shown or hidden (the console's paragraph is added on
        /// load). The error badge is hidden while the console is shown. The video-file page is
        /// created when first shown with a project loaded, since its view model reads the project's
        /// video groups.
        /// </summary>
        private void PageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ((ListBox)sender).SelectedItem;
            DebugManager.Instance.ShowErrorInfoBadge(item != ConsoleItem);
            if (item == VideoFileItem && VideoFileFrame.Content == null && ProjectManager.Instance.Project != null)
            {
                VideoFileFrame.Content = new FuncVideoFileView();
            }
        }
    }
}
