/*
 * Pushes the UI layout to mobile clients, either to all of them or through the save action, and
 * filters the client list shown in the dialog. The filter hides KXY clients and matches the filter
 * text against IP, MAC address or the Base64-decoded memo.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Models.Client;
using ZalvaTec.Manager;
using System;
using System.Windows.Input;
using System.Windows;
using Common;

namespace ZalvaTec.ViewModels.UI
{
    public class UIUpdateToClientViewModel : BaseViewModel
    {
        public ICommand UpdateAllCommand { get; }

        public UIUpdateToClientViewModel()
        {
            UpdateAllCommand = new RelayCommand(OnUpdateAllPadCommand);

            ClientList.View.Filter = item =>
            {
                var model = item as ClientModel;
                var remark = Helper.FromBase64(model.Memo);
                return model.Type != ClientModel.ClientType.KXY && (model.IP.Contains(FilterText) || model.MacAddress.Contains(FilterText) || remark.Contains(FilterText));
            };
        }

        private void OnUpdateAllPadCommand()
        {
            int sendCount = UIManager.Instance.UpdateUIToAllPad();
            MessageBox.Show($"共同步 {sendCount} 台移动设备");
        }

        /// <summary>
        /// The window stays open after sending, so the count can be checked and the send repeated.
        /// </summary>
        public override void OnSaveCommand(Window window)
        {
            int sendCount = UIManager.Instance.UpdateUIToPad();

            MessageBox.Show($"共同步 {sendCount} 台移动设备");
        }

        public override void OnCheckCommand(ClientModel model)
        {
            // Clicking a row toggles its checked state in place; nothing is saved here.
            model.IsChecked = !model.IsChecked;
        }
    }
}
