/*
 * Keeps the client list held by ProjectManager in step with connected devices and sends control
 * commands to them. It tracks per-type connection counts as bindable properties, adds or replaces
 * stored ClientModel entries on the UI thread, and saves the project after each add, replace or
 * delete. It sends Wake-on-LAN packets itself, while reboot, shutdown, hide and volume requests go
 * through CommandManager. It also broadcasts client and volume changes to open ServerManager
 * sessions and to WebSocketManager. All state lives in the shared project list, reached through
 * the lazily created Instance.
 */
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using Common.Models.Client;
using ZalvaTec.Client;
using ZalvaTec.Models.Response;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;

namespace ZalvaTec.Manager
{
    public class ClientManager : ObservableObject
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode builds the single instance once, even when first
        /// reached from several threads at the same time.
        /// </summary>
        private static readonly Lazy<ClientManager> _instance = new Lazy<ClientManager>(() => new ClientManager());

        private long androidCount;

        private long iOSCount;

        private long superClientCount;

        private long webCount;

        public long AndroidCount
        {
            get => androidCount;
            // SetProperty only raises PropertyChanged when the value really changes; the name
            // passed must match the property for bindings to refresh.
            set => SetProperty(ref androidCount, value, "AndroidCount");
        }

        public long IOSCount
        {
            get => iOSCount;
            set => SetProperty(ref iOSCount, value, "IOSCount");
        }

        public long SuperClientCount
        {
            get => superClientCount;
            set => SetProperty(ref superClientCount, value, "SuperClientCount");
        }

        public long WebCount
        {
            get => webCount;
            set => SetProperty(ref webCount, value, "WebCount");
        }

        public static ClientManager Instance => _instance.Value;
        /// <summary>
        /// Looks only at SuperClient entries. It returns an empty string when no entry has this IP,
        /// otherwise whatever Helper.HasMemo makes of the stored memo.
        /// </summary>
        public string GetMemoWithIP(string ip)
        {
            SearchClientModelInClientList(ip, ClientModel.ClientType.SuperClient, out ClientModel cm, out int index);
            string result = "";
            if (cm != null)
            {
                result = Helper.HasMemo(cm.Memo);
            }
            return result;
        }
        /// <summary>
        /// Puts every counter back to zero, for example before recounting, so later
        /// UpdateConnectCount calls start from a clean base.
        /// </summary>
        public void ResetConnectCount()
        {
            SuperClientCount = 0;
            IOSCount = 0;
            AndroidCount = 0;
            WebCount = 0;
        }

        /// <summary>
        /// num is added, so a negative value lowers the count: AndroidCount 3 with num -1 gives 2.
        /// A type not matched below changes no counter.
        /// </summary>
        public void UpdateConnectCount(ClientModel.ClientType type, int num)
        {
            switch (type)
            {
                case ClientModel.ClientType.SuperClient:
                    SuperClientCount += num;
                    break;
                case ClientModel.ClientType.iOS:
                    IOSCount += num;
                    break;
                case ClientModel.ClientType.Android:
                    AndroidCount += num;
                    break;
                case ClientModel.ClientType.Web:
                    WebCount += num;
                    break;
            }
        }



        /// <summary>
        /// Entries are matched on IP plus type, so one IP can hold one entry per client type.
        /// </summary>
        public void AddOrUpdate(ClientModel clientModel, bool updateTimeNow)
        {
            Instance.SearchClientModelAndIndex(clientModel.IP, clientModel.Type, out ClientModel storedModel, out int storedIndex);
            if (storedModel == null)
            {
                // Invoke runs the change on the UI thread and waits for it, so the list is changed
                // on the thread that owns its bindings, and the save below sees the change.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProjectManager.Instance.Project.ClientList.Add(clientModel);
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A reconnect keeps the stored start time unless updateTimeNow asks to restart
                    // the online clock.
                    if (!updateTimeNow)
                    {
                        clientModel.StartTime = storedModel.StartTime;
                    }
                    else
                    {
                        clientModel.StartTime = DateTime.Now;
                    }
                    // The incoming model has no memo of its own here, so the stored one is carried
                    // over; without this line a user memo would be lost on every update.
                    clientModel.Memo = storedModel.Memo;
                    // Replacing by index swaps the object in place, so the entry keeps its
                    // position in the list.
                    ProjectManager.Instance.Project.ClientList[storedIndex] = clientModel;
                });
            }
            ProjectManager.Instance.Save(true);
        }

        /// <summary>
        /// Only connected entries are updated; entries that are not connected keep their last
        /// OnlineTime.
        /// </summary>
        public void UpdateConnectStatus()
        {
            foreach (var item in ProjectManager.Instance.Project.ClientList)
            {
                if (item.Connected)
                {
                    // TimeSpan text is "d.hh:mm:ss.fffffff" when there are whole days. For 1 day
                    // 2:03:04.5 the split gives "1", "02:03:04" and "5000000", so three parts mean
                    // a day count is present.
                    var times = (DateTime.Now - item.StartTime).ToString().Split('.');
                    if (times.Length > 2)
                    {
                        item.OnlineTime = $"{times[0]}天{times[1]}";
                    }
                    else
                    {
                        // Without days the text is "hh:mm:ss" with an optional fraction, so the
                        // first part is the time and any fraction is dropped.
                        item.OnlineTime = times[0];
                    }
                }
            }
        }

        public void Delete(ClientModel clientModel)
        {
            ProjectManager.Instance.Project.ClientList.Remove(clientModel);
            ProjectManager.Instance.Save(true);
        }

        public void Reboot(string ip)
        {
            CommandManager.Instance.RunFReboot(ip);
        }

        public void Shutdown(string ip)
        {
            CommandManager.Instance.RunFShutdown(ip);
        }
        /// <summary>
        /// Returns false for a null or invalid MAC and true once the packet is sent; a send error
        /// is not caught here.
        /// </summary>
        public bool WakeUp(string mac)
        {
            if (mac != null)
            {
                if (Helper.IsValidMac(mac))
                {
                    var macAddress = Helper.FormatMac(mac);
                    using var udpClient = new UdpClient();
                    udpClient.Connect(IPAddress.Broadcast, 50000);
                    // The packet follows the Wake-on-LAN layout: 6 bytes of 0xFF, then the 6-byte
                    // MAC written 16 times, 17 × 6 = 102 bytes in total.
                    var packet = new byte[17 * 6];
                    for (var i = 0; i < 6; i++)
                        packet[i] = 0xFF;
                    // Copy i starts at offset i × 6, so the first MAC copy fills bytes 6 to 11,
                    // right after the 0xFF header.
                    for (var i = 1; i <= 16; i++)
                        for (var j = 0; j < 6; j++)
                            packet[i * 6 + j] = macAddress[j];
                    udpClient.Send(packet, packet.Length);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sends one packet for each stored entry with a valid MAC, whether or not that client is
        /// connected.
        /// </summary>
        public void WakeUpAll()
        {
            foreach (var item in ProjectManager.Instance.Project.ClientList)
            {
                if (item.MacAddress != null)
                {
                    if (Helper.IsValidMac(item.MacAddress))
                    {
                        WakeUp(item.MacAddress);
                    }
                }
            }
        }
        public void RebootAll()
        {
            // Goes over live sessions, not the stored list, so only clients connected now get the
            // command.
            foreach (MyAppSession item in ServerManager.Instance.GetAllSessions())
            {
                var ip = item.RemoteEndPoint.Address.ToString();
                // Skips the address set in the config and loopback, so the command is not sent to
                // this host.
                if (ip != ConfigManager.Instance.Config.IP && ip != "127.0.0.1")
                {
                    CommandManager.Instance.RunFReboot(ip);
                }
            }
        }
        public void ShutdownAll()
        {
            foreach (MyAppSession item in ServerManager.Instance.GetAllSessions())
            {
                var ip = item.RemoteEndPoint.Address.ToString();
                if (ip != ConfigManager.Instance.Config.IP && ip != "127.0.0.1")
                {
                    CommandManager.Instance.RunFShutdown(ip);
                }
            }
        }

        /// <summary>
        /// Unlike RebootAll and ShutdownAll, no address is skipped here.
        /// </summary>
        public void HideAll()
        {
            foreach (MyAppSession item in ServerManager.Instance.GetAllSessions())
            {
                var ip = item.RemoteEndPoint.Address.ToString();
                CommandManager.Instance.RunHideWnd(ip);
            }
        }
        /// <summary>
        /// The stored volume changes before the command is sent, so the model shows the new level
        /// even if the client does not act on it.
        /// </summary>
        public void VolumeUp(ClientModel clientModel, bool output)
        {
            clientModel.Volume++;
            CommandManager.Instance.RunFVolume(clientModel.IP, clientModel.Volume, output);
        }

        public void VolumeDown(ClientModel clientModel, bool output)
        {
            clientModel.Volume--;
            CommandManager.Instance.RunFVolume(clientModel.IP, clientModel.Volume, output);
        }

        public void SetVolume(string ip, uint volume)
        {
            CommandManager.Instance.RunFVolume(ip, volume, true);
        }

        public void HideTaskbarMenu(string ip)
        {
            CommandManager.Instance.RunFTaskbarMenu(ip);
        }

        /// <summary>
        /// There is no break, so on duplicates the last match in the list is returned; index stays
        /// -1 and cm null when nothing matches or the list is null.
        /// </summary>
        public void SearchClientModelInClientList(string ip, ClientModel.ClientType type, out ClientModel cm, out int index)
        {
            index = -1;
            cm = null;
            if (ProjectManager.Instance.Project.ClientList != null)
            {
                for (var i = 0; i < ProjectManager.Instance.Project.ClientList.Count; i++)
                {
                    var item = ProjectManager.Instance.Project.ClientList[i];
                    if (item.IP == ip && item.Type == type)
                    {
                        cm = item;
                        index = i;
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first match, so on duplicates it returns the earliest entry. AddOrUpdate
        /// uses this one for its lookup.
        /// </summary>
        public void SearchClientModelAndIndex(string ip, ClientModel.ClientType type, out ClientModel model, out int index)
        {
            model = null;
            index = -1;
            if (ProjectManager.Instance.Project.ClientList != null)
            {
                for (var i = 0; i < ProjectManager.Instance.Project.ClientList.Count; i++)
                {
                    var item = ProjectManager.Instance.Project.ClientList[i];
                    if (item.IP == ip && item.Type == type)
                    {
                        model = item;
                        index = i;
                        break;
                    }
                }
            }


        }

        /// <summary>
        /// Returns the first entry with this MAC, of any type; the list is not null-checked here.
        /// </summary>
        public ClientModel SearchClientModelWithMACAddress(string macAddress)
        {
            foreach (var item in ProjectManager.Instance.Project.ClientList)
            {
                if (item.MacAddress == macAddress)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on IP alone, so the first entry of any type with that IP is returned.
        /// </summary>
        public ClientModel SearchClientModelWithIp(string Ip)
        {
            foreach (var item in ProjectManager.Instance.Project.ClientList)
            {
                if (item.IP == Ip)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first SuperClient entry with the IP gets the new volume; nothing is sent out
        /// here.
        /// </summary>
        public void UpdateVolume(ClientVolumeModel vm)
        {
            foreach (var item in ProjectManager.Instance.Project.ClientList)
            {
                if (item.IP == vm.IP && item.Type == ClientModel.ClientType.SuperClient)
                {
                    item.Volume = vm.Volume;
                    break;
                }
            }
        }
        /// <summary>
        /// One status object is reused for every session; each send serializes it at once, so
        /// changing List between sessions does not touch packets already sent.
        /// </summary>
        public void NotifyAll(ClientModel clientModel)
        {
            RCLientStatusModel rl = new RCLientStatusModel();
            rl.List = new ObservableCollection<ClientModel>();
            foreach (MyAppSession item in ServerManager.Instance.GetAllSessions())
            {
                // SuperClient sessions get no client status; only other session types are told.
                if (item.Type != ClientModel.ClientType.SuperClient)
                {
                    if (item.Connected)
                    {
                        // The session whose address matches the changed client gets the whole list
                        // with UpdateAllClient set, plus one SWSW packet for each extension
                        // status.
                        if (item.RemoteEndPoint.Address.ToString() == clientModel.IP)
                        {
                            rl.List = ProjectManager.Instance.Project.ClientList;
                            rl.UpdateAllClient = true;
                            var data = Helper.MakeHeader8ByteData("CLIE", rl);
                            item.TrySend(data, 0, data.Length);

                            var swl = ExtensionManager.Instance.GetStatus();
                            foreach (var it in swl)
                            {
                                var switchData = Helper.MakeHeader8ByteData("SWSW", it);
                                item.TrySend(switchData, 0, switchData.Length);
                            }
                        }
                        else
                        {

                            Console.WriteLine(clientModel.Volume);
                            // Every other connected session gets just the one changed client with
                            // UpdateAllClient cleared, so it merges rather than replaces its list.
                            rl.UpdateAllClient = false;
                            rl.List = new ObservableCollection<ClientModel>() { clientModel };
                            var data = Helper.MakeHeader8ByteData("CLIE", rl);

                            item.TrySend(data, 0, data.Length);
                        }
                    }
                }
            }
            // The WebSocket side is told once, after all sessions, whatever the session loop
            // found.
            WebSocketManager.Instance.SendClient(clientModel);
        }
        public void NotifyVolume(ClientVolumeModel vm)
        {
            RCLientStatusModel rl = new RCLientStatusModel();
            rl.UpdateAllClient = false;
            rl.VolumeModel = vm;
            rl.List = new ObservableCollection<ClientModel>();
            // The packet is built once before the loop, since every receiver gets the same bytes.
            var data = Helper.MakeHeader8ByteData("VOLM", rl);
            foreach (MyAppSession item in ServerManager.Instance.GetAllSessions())
            {
                // The session at the IP that reported the change is skipped, so it is not sent
                // back its own volume.
                if (item.RemoteEndPoint.Address.ToString() != vm.IP)
                {
                    item.TrySend(data, 0, data.Length);
                    Console.WriteLine($"{item.RemoteEndPoint.Address.ToString()}/{vm.IP}");
                }
            }
            // WebSocket clients are only sent the volume when at least one is open.
            if (WebSocketManager.Instance.Count > 0)
            {
                WebSocketManager.Instance.SendVolume(vm);
            }
        }
    }
}
