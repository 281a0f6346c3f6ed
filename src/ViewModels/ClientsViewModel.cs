using Common.Models.Client;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// View model for the client list: holds the type and text filter state, exposes per-client and
    /// all-client commands, and saves memo edits.
    /// </summary>
    public class ClientsViewModel : ObservableObject
    {
        private bool isShowIOS = true;
        private bool isShowSuperClient = true;
        private bool isShowAndroid = true;
        private bool isShowWeb = true;
        private string filterText = string.Empty;

        public ICommand CopyMacAddressCommand { get; }
        public ICommand WakeupCommand { get; }
        public ICommand RebootCommand { get; }
        public ICommand ShutdownCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand VolumeUpCommand { get; }
        public ICommand VolumeDownCommand { get; }
        public ICommand TaskMenuCommand { get; }
        public ICommand CellEditEndingCommand { get; }
        public ICommand WakeupAllCommand { get; }
        public ICommand RebootAllCommand { get; }
        public ICommand ShutdownAllCommand { get; }
        public ICommand HideAllCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public bool IsShowIOS
        {
            // Each filter setter re-runs the view filter at once; while no client list is loaded
            // ClientList has no View and there is nothing to refresh.
            set { isShowIOS = value; ClientList.View?.Refresh(); }
            get { return isShowIOS; }
        }
        public bool IsShowSuperClient
        {
            set { isShowSuperClient = value; ClientList.View?.Refresh(); }
            get { return isShowSuperClient; }
        }
        public bool IsShowAndroid
        {
            set { isShowAndroid = value; ClientList.View?.Refresh(); }
            get { return isShowAndroid; }
        }
        public bool IsShowWeb
        {
            set { isShowWeb = value; ClientList.View?.Refresh(); }
            get { return isShowWeb; }
        }
        public string FilterText
        {
            // Any change, including to an empty string, refreshes the view; an empty FilterText
            // matches every client because Contains("") is true.
            set { filterText = value; ClientList.View?.Refresh(); }
            get { return filterText; }
        }
        public CollectionViewSource ClientList { get; set; }
        public ClientsViewModel()
        {
            // Reloads the list whenever the "LoadCCSSuccess" message is sent, so a newly loaded
            // project replaces the bound source.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, "LoadCCSSuccess", OnReload);
            WakeupCommand = new RelayCommand<ClientModel>(OnWakeupCommand);
            RebootCommand = new RelayCommand<ClientModel>(OnRebootCommand);
            ShutdownCommand = new RelayCommand<ClientModel>(OnShutdownCommand);
            VolumeUpCommand = new RelayCommand<ClientModel>(OnVolumeUpCommand);
            VolumeDownCommand = new RelayCommand<ClientModel>(OnVolumeDownCommand);
            TaskMenuCommand = new RelayCommand<ClientModel>(OnTaskMenuCommand);
            DeleteCommand = new RelayCommand<ClientModel>(OnDeleteCommand);
            CopyMacAddressCommand = new RelayCommand<ClientModel>(OnCopyMacAddressCommand);
            CellEditEndingCommand = new RelayCommand(OnCellEditEndingCommand);
            WakeupAllCommand = new RelayCommand(OnWakeupAllCommand);
            HideAllCommand = new RelayCommand(OnHideAllCommand);
            RebootAllCommand = new RelayCommand(OnRebootAllCommand);
            ShutdownAllCommand = new RelayCommand(OnShutdownAllCommand);
            SaveCommand = new RelayCommand<object[]>(OnSaveCommand);
            CancelCommand = new RelayCommand<DataGrid>(OnCancelCommand);
            ClientList = new CollectionViewSource();
            LoadClientList();
        }

        private void OnReload(object recipient, string message)
        {
            LoadClientList();
        }

        /// <summary>
        /// Binds the project's client list and installs the filter; does nothing while no project
        /// or client list is loaded, leaving the previous source in place.
        /// </summary>
        private void LoadClientList()
        {
            if (ProjectManager.Instance.Project != null && ProjectManager.Instance.Project.ClientList != null)
            {
                // Runs on the UI thread because a reload message may arrive from another thread,
                // and CollectionViewSource must be touched on its owning dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClientList.Source = ProjectManager.Instance.Project.ClientList;
                    // The filter is set after Source because assigning Source creates a new View;
                    // a filter set earlier would belong to the old view.
                    ClientList.View.Filter = item =>
                    {
                        ClientModel client = item as ClientModel;
                        // Memo is stored Base64-encoded, so it is decoded before text matching;
                        // searching the raw value would never match typed text.
                        string memo = Common.Helper.FromBase64(client.Memo);
                        // A client is shown only if its type checkbox is on and the filter text
                        // appears in its IP, MAC address or decoded memo.
                        return ((client.Type == ClientModel.ClientType.IOS && IsShowIOS)
                        || (client.Type == ClientModel.ClientType.SLAVE && IsShowSuperClient)
                        || (client.Type == ClientModel.ClientType.ANDROID && IsShowAndroid)
                        || (client.Type == ClientModel.ClientType.WEB && IsShowWeb))
                        && (client.IP.Contains(FilterText) || client.MacAddress.Contains(FilterText) || memo.Contains(FilterText));
                    };
                });
            }
        }

        /// <summary>
        /// Only disconnected clients can be deleted, and only after the operator confirms.
        /// </summary>
        private void OnDeleteCommand(ClientModel item)
        {
            if (item != null && !item.Connected)
            {
                if (MessageBox.Show("确认删除客户端（" + item.IP + "）?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    ClientManager.Instance.Delete(item);
                }
            }
        }

        /// <summary>
        /// Reboot, shutdown, clipboard copy, volume and taskbar commands act only on SLAVE clients;
        /// other types are ignored without notice.
        /// </summary>
        private void OnRebootCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    ClientManager.Instance.Reboot(item.IP);
                }
            }
        }

        private void OnShutdownCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    ClientManager.Instance.Shutdown(item.IP);
                }
            }
        }

        /// <summary>
        /// Wake-up is sent for any client type, addressed by MAC address rather than IP, since the
        /// target machine may be off.
        /// </summary>
        private void OnWakeupCommand(ClientModel item)
        {
            if (item != null)
            {
                ClientManager.Instance.WakeUp(item.MacAddress);
            }
        }

        private void OnCopyMacAddressCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    Clipboard.SetDataObject(item.IP + " " + item.MacAddress);
                }
            }
        }

        private void OnVolumeUpCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    ClientManager.Instance.VolumeUp(item, true);
                }
            }
        }

        private void OnVolumeDownCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    ClientManager.Instance.VolumeDown(item, true);
                }
            }
        }

        private void OnTaskMenuCommand(ClientModel item)
        {
            if (item != null)
            {
                if (item.Type == ClientModel.ClientType.SLAVE)
                {
                    ClientManager.Instance.HideTaskbarMenu(item.IP);
                }
            }
        }

        private void OnRebootAllCommand()
        {
            if (MessageBox.Show("确认重启所有主机?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                ClientManager.Instance.RebootAll();
            }
        }

        /// <summary>
        /// Unlike the other all-client actions, hiding everything needs no confirmation.
        /// </summary>
        private void OnHideAllCommand()
        {
            ClientManager.Instance.HideAll();
        }

        private void OnShutdownAllCommand()
        {
            if (MessageBox.Show("确认关闭所有主机?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                ClientManager.Instance.ShutdownAll();
            }
        }

        private void OnWakeupAllCommand()
        {
            if (MessageBox.Show("确认唤醒所有主机?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                ClientManager.Instance.WakeUpAll();
            }
        }

        /// <summary>
        /// Every finished cell edit saves the whole project immediately.
        /// </summary>
        private void OnCellEditEndingCommand()
        {
            ProjectManager.Instance.Save(true);
        }

        /// <summary>
        /// Expects exactly three parameters in this order: the DataGrid, the new memo text, and the
        /// edited ClientModel.
        /// </summary>
        private void OnSaveCommand(object[] value)
        {
            DataGrid dataGrid = (DataGrid)value[0];
            string text = value[1].ToString();
            ClientModel model = (ClientModel)value[2];
            // Encoded to match the Base64 decoding in the list filter.
            model.Memo = Common.Helper.ToBase64(text);
            ProjectManager.Instance.Save(true);
            // The edit is cancelled after the model has been updated, which closes the cell editor
            // without the grid committing its own value.
            dataGrid.CancelEdit();
        }

        private void OnCancelCommand(DataGrid dataGrid)
        {
            dataGrid.CancelEdit();
        }
    }
}
