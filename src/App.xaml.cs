using log4net.Config;
using System;
using System.IO;
using System.Windows;
using ZalvaTec.ViewModels;

namespace ZalvaTec
{
    /// <summary>
    /// App.xaml 的交互
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Configures the log file, then creates the main view model on the UI thread before anything
        /// logs (its constructor subscribes the manager events and loads the project given as the
        /// first argument), and only then the window, whose pages read the loaded project.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            var viewModel = new MainWindowViewModel(e.Args.Length > 0 ? e.Args[0] : null);
            MainWindow = new MainWindow { DataContext = viewModel };
            MainWindow.Show();
        }
    }
}
