/*
 * Lets the user edit a copy of the application configuration and applies it only when saved. The
 * constructor clones the live config, so changes made in the dialog are discarded on cancel.
 * Saving checks the data annotations and requires a group when command creation is on. It then
 * swaps the clone in as the live config, refreshes the title and logs a restart notice if IP, Port
 * or WebPort changed, saves, and closes the window.
 */
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    public class SettingViewModel
    {
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ConfigModel Model { get; set; }
        public SettingViewModel()
        {
            SaveCommand = new RelayCommand<Window>(OnSaveCommand);
            CancelCommand = new RelayCommand<Window>(OnCancelCommand);
            if (ConfigManager.Instance.Config != null)
            {
                // If Config is null, Model stays null and the validation on save has no object to
                // check.
                Model = (ConfigModel)ConfigManager.Instance.Config.Clone();
            }
        }
        void OnCancelCommand(Window window)
        {
            window.Close();
        }
        void OnSaveCommand(Window window)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            // The last argument true checks every annotated attribute, not only Required ones, but
            // the message box shows just the first error found.
            Validator.TryValidateObject(Model, new ValidationContext(Model), results, true);
            if (results.Count > 0)
            {
                MessageBox.Show(results[0].ErrorMessage);
            }
            else
            {
                // With CanCommandCreate set, a negative GroupId is rejected and the window stays
                // open with the edits kept.
                if (Model.CanCommandCreate && Model.GroupId < 0)
                {
                    MessageBox.Show("请选择【组】");
                    return;
                }
                // Compared against the old config before it is replaced; the title is updated
                // after, so it shows the new IP and port.
                bool changed = Model.IP != ConfigManager.Instance.Config.IP || Model.Port != ConfigManager.Instance.Config.Port || Model.WebPort != ConfigManager.Instance.Config.WebPort;
                ConfigManager.Instance.Config = Model;
                if (changed)
                {
                    ProjectManager.Instance.UpdateAppTitle();
                    DebugManager.Instance.InfoOutput("【设置】IP或端口已修改,请重启应用");
                }
                // Save runs after the assignment above, so the file written is the new Model
                // rather than the old config.
                ConfigManager.Instance.Save();
                window.Close();
            }
        }
    }
}
