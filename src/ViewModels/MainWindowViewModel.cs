/*
 * Runs the main window: it binds the menu commands and reacts to events from the project, server,
 * WebSocket and activation managers. The constructor subscribes every handler first, then loads
 * the config and stops early if that fails. Otherwise it may wait a configured delay, loads the
 * project file (the load-success handler starts the server), starts a one-second timer, starts the
 * WebSocket listener and loads plugins. TCP requests are dispatched by their four-character key,
 * and WebSocket text and FUNC requests both go through Func, which parses '#'-separated text. The
 * timer handles the scheduled reboot and fires timed commands once per minute. Most actions are
 * gated on the activation state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Client;
using ZalvaTec.Manager;
using CommandManager = ZalvaTec.Manager.CommandManager;
using ZalvaTec.Models;
using ZalvaTec.Models.Command;
using ZalvaTec.Models.Response;
using ZalvaTec.Views;
using ZalvaTec.Web;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;
using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static ZalvaTec.Manager.ActiveManager;
using static ZalvaTec.Manager.DebugManager;
using static ZalvaTec.Manager.ProjectManager;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Text;
using static ZalvaTec.Manager.CommandManager;
using Common.Models;
using Common.Models.Client;
using Common.Models.Command;
using SuperSocket.WebSocket;
using Common.Models.UI;
using Common;
using CommandCollectionModel = Common.Models.CommandCollectionModel;
using CommunityToolkit.Mvvm.Messaging;
using System.IO;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// Each bindable property goes through SetProperty, which raises a change notification only
    /// when the new value differs, so WPF bindings follow activation and server state.
    /// </summary>
    public class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Holds the OWIN web host returned by WebApp.Start. A non-null value stops
        /// OnServerStartSuccess from starting a second host. It is reset to null when starting
        /// fails, so the next server start tries again.
        /// </summary>
        IDisposable _disposable;

        /// <summary>
        /// Menu label for activation. OnActiveResponse rewrites it for the not-activated and
        /// activated states only.
        /// </summary>
        string activeMenuName = "激活";

        /// <summary>
        /// False until an activation response arrives, so the activation menu starts disabled.
        /// </summary>
        bool activieMenuEnabled;
        /// <summary>
        /// The Started setter keeps started and stoped opposite. Both start false, so they only
        /// become opposite once Started is first assigned.
        /// </summary>
        bool started = false;
        bool stoped;
        /// <summary>
        /// Button text, switched between start and stop by OnServerStartSuccess and OnServerStoped.
        /// </summary>
        string startServerText = "启动服务端";
        /// <summary>
        /// Minute stamp ("yyyy-MM-dd HH:mm") of the last timer tick that scanned timed commands. It
        /// starts null, so the first activated tick always scans.
        /// </summary>
        string lastTimingMinute;

        /// <summary>
        /// Each command is created once in the constructor as a RelayCommand with no can-execute
        /// check, so it is always enabled.
        /// </summary>
        public ICommand AboutCommand { get; }
        public ICommand NewCommand { get; }
        public ICommand OpenCommand { get; }
        public ICommand OpenHistoryCommand { get; }

        public ICommand SaveAsCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand StartServerCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        public ICommand OpenResourcesCommand { get; }

        public ICommand OpenActiveCommand { get; }

        public string ActiveMenuName { get => activeMenuName; set => SetProperty(ref activeMenuName, value); }

        public bool ActiveMenuEnabled { get => activieMenuEnabled; set => SetProperty(ref activieMenuEnabled, value); }
        /// <summary>
        /// Stoped is assigned after SetProperty, so a binding on either property sees both values
        /// already updated.
        /// </summary>
        public bool Started { get => started; set { SetProperty(ref started, value); Stoped = !started; } }
        public bool Stoped { get => stoped; set => SetProperty(ref stoped, value); }
        public string StartServerText { get => startServerText; set => SetProperty(ref startServerText, value); }

        /// <summary>
        /// The order of steps matters. Handlers are attached before LoadFromFile and
        /// WebSocketManager.Start so their success and started events are not missed. A null
        /// filePath falls back to the stored project path.
        /// </summary>
        public MainWindowViewModel(string filePath = null)
        {
            AboutCommand = new RelayCommand(OnAboutCommand);
            NewCommand = new RelayCommand(OnNewCommand);
            OpenCommand = new RelayCommand(OnOpenCommand);
            OpenHistoryCommand = new RelayCommand<string>(OnOpenHistoryCommand);
            SaveAsCommand = new RelayCommand(OnSaveAsCommand);
            OpenSettingsCommand = new RelayCommand(OnOpenSettingsCommand);
            StartServerCommand = new RelayCommand(OnStartServerCommand);
            QuitCommand = new RelayCommand(OnQuitCommand);
            OpenActiveCommand = new RelayCommand(OnOpenActiveCommand);
            OpenResourcesCommand = new RelayCommand(OnOpenResourcesCommand);

            // The project load later in this constructor raises these events, so they must be
            // attached before it.
            ZalvaTec.Manager.DebugManager.Instance.OnIZBlazorOutput += OnGalvaRaOutput;
            ZalvaTec.Manager.ProjectManager.Instance.OnLoadFromFileSuccess += OnLoadCCSFileSuccess;
            ZalvaTec.Manager.ProjectManager.Instance.OnLoadFromFileFailed += OnLoadCCSFileFailed;
            ZalvaTec.Manager.ServerManager.Instance.OnServerStartSuccess += OnServerStartSuccess;
            ZalvaTec.Manager.ServerManager.Instance.OnServerStartFailed += OnServerStartFailed;
            ZalvaTec.Manager.ServerManager.Instance.OnServerStoped += OnServerStoped;
            ZalvaTec.Manager.ServerManager.Instance.OnSessionConnected += OnSessionConnected;
            ZalvaTec.Manager.ServerManager.Instance.OnSessionClosed += OnSessionClosed;
            ZalvaTec.Manager.ServerManager.Instance.OnRequestReceived += OnRequestReceived;
            ZalvaTec.Manager.GarmeBexManager.Instance.Init();
            ZalvaTec.Manager.ActiveManager.Instance.OnActiveResponse += OnActiveResponse;


            // If the config fails to load, construction ends here. No project is loaded, no timer
            // runs, no WebSocket listener starts and no plugins load, but the event handlers above
            // stay attached.
            if (!ZalvaTec.Manager.ConfigManager.Instance.Load())
            {
                return;
            }

            // DelayStartServer is in seconds. For example, 5 becomes a 5000 ms Thread.Sleep that
            // blocks the thread building the view model until the delay ends.
            if (ZalvaTec.Manager.ConfigManager.Instance.Config.DelayStartServer > 0)
            {

                ZalvaTec.Manager.DebugManager.Instance.InfoOutput($"【延迟启动】{ZalvaTec.Manager.ConfigManager.Instance.Config.DelayStartServer}秒");
                System.Threading.Thread.Sleep(ZalvaTec.Manager.ConfigManager.Instance.Config.DelayStartServer * 1000);
            }
            ZalvaTec.Manager.ProjectManager.Instance.UpdateWeb();

            // Only a missing argument uses the stored path. An explicit path always wins.
            if (filePath == null)
            {
                filePath = ZalvaTec.Manager.RegManager.ProjectFilePath();
            }
            // When this succeeds, OnLoadCCSFileSuccess may activate locally and then starts the
            // server.
            ZalvaTec.Manager.ProjectManager.Instance.LoadFromFile(filePath);

            // System.Timers.Timer without a SynchronizingObject raises Elapsed on thread-pool
            // threads. timer_Elapsed therefore runs off the UI thread, and two ticks can overlap
            // if one takes more than a second.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 1000; //设置间隔时间,单位为毫秒
            timer.Elapsed += timer_Elapsed; //设置执行函数
            timer.AutoReset = true; //设置是执行1次(false)还是多次(true)
            timer.Enabled = true; //是否执行System.Timers.Timer.Elapsed事件;

            // RegManager.AutoRun is given the full path of the running executable.
            ZalvaTec.Manager.RegManager.AutoRun(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            // Handlers are attached before Start so that OnWebSocketStarted sees the started
            // event.
            WebSocketManager.Instance.OnWebSocketReceived += OnWebSocketReceived;
            WebSocketManager.Instance.OnWebSocketClosed += OnWebSocketClosed;
            WebSocketManager.Instance.OnWebSocketConnected += OnWebSocketConnected;
            WebSocketManager.Instance.OnWebSocketStarted += OnWebSocketStarted;
            WebSocketManager.Instance.Start();

            // A plugin load failure is only logged, so the window still opens without plugins.
            try
            {
                ZalvaTec.Manager.ExtensionManager.Instance.LoadAllPlugs();
            }
            catch (Exception e)
            {
                ZalvaTec.Manager.DebugManager.Instance.LogErrorOutput("加载插件失败：" + e.Message);
            }

            ZalvaTec.Manager.ProjectManager.Instance.UpdateAppTitle();
        }

        /// <summary>
        /// An existing resources folder is opened in Explorer. A missing one is only created, so
        /// the user has to invoke the command again to see it.
        /// </summary>
        void OnOpenResourcesCommand()
        {
            if (Directory.Exists(Common.Helper.ResourcesPath))
            {
                Process.Start("explorer.exe", Common.Helper.ResourcesPath);
                return;
            }
            Directory.CreateDirectory(Common.Helper.ResourcesPath);
        }
        void OnAboutCommand()
        {
            AboutView ui = new AboutView();
            ui.ShowDialog();
        }

        void OnOpenActiveCommand()
        {
            ActiveView ui = new ActiveView();
            ui.ShowDialog();
        }

        void OnQuitCommand()
        {
            QuitApp();
        }

        //WebSocket
        void OnWebSocketStarted()
        {
            string WebSocketIPAndPort = "ws://" + ZalvaTec.Manager.ConfigManager.Instance.Config.IP + ":" + ZalvaTec.Manager.ConfigManager.Instance.Config.WebSocketPort;
            ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【WebSocket已启动】" + WebSocketIPAndPort);
        }

        /// <summary>
        /// The count supplied by WebSocketManager replaces ClientManager's web client count; it is
        /// not incremented here. The close handler below does the same.
        /// </summary>
        void OnWebSocketConnected(WebSocketSession session, int count)
        {
            ClientManager.Instance.WebCount = count;
        }

        void OnWebSocketClosed(WebSocketSession session, int count)
        {
            ClientManager.Instance.WebCount = count;
        }

        /// <summary>
        /// In the Basic and Pro states, WebSocket text is dropped before Func. In the other states
        /// it reaches Func, which rejects NotActive itself. Parse errors such as a missing '#' part
        /// or a non-numeric volume are caught and logged together with the raw command text.
        /// </summary>
        void OnWebSocketReceived(WebSocketSession session, string command)
        {
            if (ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.Basic ||
                ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.Pro)
            {
                return;
            }
            try
            {
                this.Func(command);
            }
            catch (Exception ex)
            {
                ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("【WebSocket】执行失败 （" + command + "）" + ex.Message);
            }
        }

        /// <summary>
        /// Runs once per second. Without a loaded project or group list it does nothing, and that
        /// includes skipping the connect-status update and the scheduled reboot.
        /// </summary>
        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (ProjectManager.Instance.Project == null || ProjectManager.Instance.Project.GroupList == null)
            {
                return;
            }

            ClientManager.Instance.UpdateConnectStatus();

            // DateTime.Now is read once, so the reboot check, the minute guard and every command
            // comparison use the same instant.
            DateTime t = DateTime.Now;
            // DayOfWeek.ToString gives English day names such as "Monday", which IsCanReboot and
            // IsCanTimingRun receive.
            string weekString = t.DayOfWeek.ToString();
            if (ConfigManager.Instance.Config.IsReboot && ConfigManager.Instance.IsCanReboot(weekString))
            {
                // Only the HH:mm:ss text is compared, so the date part of RebootTime is ignored.
                // RebootTime 03:00:00 matches a tick at 03:00:00.4.
                if (ConfigManager.Instance.Config.RebootTime.ToString("HH:mm:ss") == t.ToString("HH:mm:ss"))
                {
                    ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【定时重启】");

                    // shutdown -r -f -t 3 restarts the machine, forces applications closed and
                    // waits three seconds. The return skips timed commands on this tick.
                    Process.Start("c:/windows/system32/shutdown.exe", "-r -f -t 3");
                    return;
                }
            }

            // The reboot check above runs whatever the activation state, but timed commands need
            // any state other than NotActive.
            if (ActiveManager.Instance.ActiveState == ActiveStateType.NotActive)
            {
                return;
            }
            // Timed commands run on the first tick of their minute and not again within it.
            string minute = t.ToString("yyyy-MM-dd HH:mm");
            // Interlocked.Exchange stores the current minute and returns the previous one in a
            // single atomic step, so overlapping ticks cannot both pass. For example, a tick at
            // 08:15:00.2 gets back "…08:14" and scans, and the tick at 08:15:01.2 gets back
            // "…08:15" and returns.
            if (System.Threading.Interlocked.Exchange(ref lastTimingMinute, minute) == minute)
            {
                return;
            }
            foreach (GroupModel group in ProjectManager.Instance.Project.GroupList)
            {
                // The list is indexed from the end instead of enumerated, so a change to
                // CommandList during CheckAndRunCommand does not raise the collection-modified
                // exception that foreach would.
                for (int j = group.CommandList.Count - 1; j >= 0; j--)
                {
                    Common.Models.CommandCollectionModel cm = group.CommandList[j];
                    if (cm.IsTime)
                    {
                        if (!Common.Helper.IsCanTimingRun(weekString, cm))
                        {
                            continue;
                        }

                        // Only HH:mm is compared, so the seconds of SendTime are ignored. Together
                        // with the minute guard, SendTime 08:30:45 fires on the first activated
                        // tick of 08:30 and not again within that minute.
                        if (cm.SendTime.ToString("HH:mm") == t.ToString("HH:mm"))
                        {
                            RunCommandModel rc = new RunCommandModel(cm, false, cm.IsOutput, true);
                            // TimeRun separates these runs from the Run type used for commands
                            // that arrive over the network.
                            CommandManager.Instance.CheckAndRunCommand(rc, CommandRunType.TimeRun);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A failed start resets the button and flags exactly as a stop does.
        /// </summary>
        void OnServerStartFailed()
        {
            OnServerStoped();
        }

        void OnServerStartSuccess()
        {
            Started = true;
            StartServerText = "停止服务端";
            if (ZalvaTec.Manager.ConfigManager.Instance.Config.AutoStartWebHost)
            {
                if (_disposable == null)
                {
                    string WebIPAndPort = "http://" + ZalvaTec.Manager.ConfigManager.Instance.Config.IP + ":" + ZalvaTec.Manager.ConfigManager.Instance.Config.WebPort;
                    // The URL ACL is registered only when netsh does not already list the URL.
                    // Registration asks for elevation.
                    if (!IsUrlRegistered(WebIPAndPort))
                    {
                        RegisterUrlAcl(WebIPAndPort);
                    }
                    try
                    {
                        // The returned IDisposable ends hosting when it is disposed. On failure
                        // the field stays null, so the next successful server start retries.
                        _disposable = WebApp.Start<Startup>(WebIPAndPort);
                        ZalvaTec.Manager.DebugManager.Instance.HyperlinkOutput("【WEB端已启动】", WebIPAndPort);
                    }
                    catch (Exception e)
                    {
                        _disposable = null;
                        ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("WEB端启动失败：" + WebIPAndPort + " " + e.Message);
                    }
                }

            }
        }

        public static void ReserveHttpPort()
        {
            try
            {
                var psi = new ProcessStartInfo()
                {
                    FileName = "netsh",
                    Arguments = $"http add iplisten ipaddress=0.0.0.0 port={ZalvaTec.Manager.ConfigManager.Instance.Config.WebPort} user={Environment.UserDomainName}\\{Environment.UserName}",
                    UseShellExecute = true,
                    Verb = "runas",
                    CreateNoWindow = true
                };
                using (var process = Process.Start(psi))
                {
                    process?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("端口预留失败: " + ex.Message);
            }
        }

        public static void RegisterUrlAcl(string url)
        {
            try
            {
                var psi = new ProcessStartInfo()
                {
                    FileName = "netsh",
                    Arguments = $"http add urlacl url={url}/ user={Environment.UserDomainName}\\{Environment.UserName}",
                    UseShellExecute = true,
                    Verb = "runas",
                    CreateNoWindow = true
                };
                using (var process = Process.Start(psi))
                {
                    process?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("注册URL失败: " + ex.Message);
            }
        }
        /// <summary>
        /// netsh runs without a shell so its standard output can be redirected. All of it is read
        /// before the process is disposed, and the result is a plain substring test. The URL is
        /// passed without the trailing slash, so it matches the "…:8080/" form that RegisterUrlAcl
        /// writes.
        /// </summary>
        private static bool IsUrlRegistered(string url)
        {
            var psi = new ProcessStartInfo()
            {
                FileName = "netsh",
                Arguments = "http show urlacl",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (var process = Process.Start(psi))
            {
                string output = process.StandardOutput.ReadToEnd();
                return output.Contains(url);
            }
        }

        void OnServerStoped()
        {
            Started = false;
            StartServerText = "启动服务端";
        }

        /// <summary>
        /// Clients are told the activation level as soon as they connect. Actived and OnlineActive
        /// send "ACTI", any other non-NotActive state sends "TRIA", and NotActive sends nothing.
        /// The payload is an empty object.
        /// </summary>
        void OnSessionConnected(MyAppSession session)
        {
            if (ActiveManager.Instance.ActiveState != ZalvaTec.Manager.ActiveManager.ActiveStateType.NotActive)
            {
                byte[] Data;
                if (ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.Actived || ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.OnlineActive)
                {
                    Data = Common.Helper.MakeHeader8ByteData("ACTI", new object());
                }
                else
                {
                    Data = Common.Helper.MakeHeader8ByteData("TRIA", new object());
                }
                session.TrySend(Data, 0, Data.Length);
            }
        }

        /// <summary>
        /// Unless the server is shutting down, the method returns as soon as a second session in
        /// GetAllSessions shares this remote IP, leaving that client marked connected and the count
        /// unchanged. On ServerShutdown the scan is skipped, so every closed session marks its
        /// client disconnected and lowers the count.
        /// </summary>
        void OnSessionClosed(MyAppSession session, CloseReason value)
        {
            DebugManager.Instance.ClientOutput("【客户端已断开】" + session.RemoteEndPoint?.ToString() + "（" + value.ToString() + "）");
            int num = 0;
            string remoteIP = session.RemoteEndPoint.Address.ToString();
            if (value != CloseReason.ServerShutdown)
            {
                foreach (MyAppSession allSession in ServerManager.Instance.GetAllSessions())
                {
                    if (remoteIP == allSession.RemoteEndPoint.Address.ToString())
                    {
                        num++;
                        if (num > 1)
                        {
                            return;
                        }
                    }
                }
            }

            // The client is found by IP together with the session.Type that was set by the CONN
            // request. The slot write is marshalled to the UI thread with Dispatcher.Invoke, which
            // blocks until it has run.
            ClientManager.Instance.SearchClientModelInClientList(remoteIP, session.Type, out var clientModel, out var index);
            if (clientModel != null)
            {
                clientModel.Connected = false;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ProjectManager.Instance.Project.ClientList[index] = clientModel;
                });
                ClientManager.Instance.NotifyAll(clientModel);
            }

            // Lowers the count for the session's type by one. It is reached only when no other
            // session from the same IP remained, or on shutdown.
            ClientManager.Instance.UpdateConnectCount(session.Type, -1);
        }

        /// <summary>
        /// Requests are dispatched on their four-character key, and unknown keys are ignored.
        /// Bodies are Base64 text of JSON, decoded through Encoding.Default on both steps. Only the
        /// SERV case catches exceptions; a malformed body in any other case throws out of this
        /// handler.
        /// </summary>
        void OnRequestReceived(MyAppSession session, BinaryRequestInfo requestInfo)
        {
            switch(requestInfo.Key)
            {
                case "SERV":
                    {
                        try
                        {
                            // The body bytes become a string, the Base64 decode gives bytes, those
                            // become a string again, and that string is read as JSON.
                            byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                            ServerRunCommandCollectionModel rcmodel = JsonConvert.DeserializeObject<ServerRunCommandCollectionModel>(Encoding.Default.GetString(data));
                            string commandName = rcmodel.CommandName;
                            // The activation check comes after parsing so that the rejection log
                            // can name the command.
                            if (ActiveManager.Instance.ActiveState == ActiveStateType.NotActive)
                            {
                                ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("指令名：<" + commandName + ">（来自" + session.RemoteEndPoint?.ToString() + "） 执行失败：请先激活软件");
                                break;
                            }

                            if (commandName != null)
                            {
                                // A known name is logged, then run with its own IsOutput setting.
                                // A reply is sent only when the request sets IsResponse, and the
                                // request's Tag is copied onto the returned ResponseModel.
                                Common.Models.CommandCollectionModel ccm = CommandManager.Instance.SearchCommandCollectionModelWithName(commandName);
                                if (ccm != null)
                                {
                                    ZalvaTec.Manager.DebugManager.Instance.CommandCollectionOutput("【收到指令】指令名：<" + commandName + ">（来自" + session.RemoteEndPoint?.ToString() + "/" + ProjectManager.GetClientType(session.Type) + "）" + (ccm.IsOutput ? "[允许输出信息]" : "[禁止输出信息]"));
                                    RunCommandModel rc = new RunCommandModel(ccm, false, ccm.IsOutput, true);
                                    ResponseModel rdata = CommandManager.Instance.CheckAndRunCommand(rc, CommandRunType.Run);
                                    if (rcmodel.IsResponse)
                                    {
                                        rdata.Tag = rcmodel.Tag;
                                        byte[] Data = Common.Helper.MakeHeader8ByteData("RESP", rdata);
                                        session.TrySend(Data, 0, Data.Length);
                                    }
                                }
                                else
                                {
                                    // When CanCommandCreate is set, an unknown name creates a
                                    // command instead of running one. The target group is a new
                                    // "New Group" if none exist, otherwise the configured GroupId,
                                    // and if that is not found, the first group.
                                    if (ZalvaTec.Manager.ConfigManager.Instance.Config.CanCommandCreate)
                                    {
                                        GroupModel groupModel = null;
                                        if (ZalvaTec.Manager.ProjectManager.Instance.Project.GroupList.Count == 0)
                                        {
                                            groupModel = ZalvaTec.Manager.CommandManager.Instance.NewGroup("New Group");
                                        }
                                        else
                                        {
                                            groupModel = ZalvaTec.Manager.CommandManager.Instance.SearchGroupModelWithGid(ZalvaTec.Manager.ConfigManager.Instance.Config.GroupId);
                                            if (groupModel == null)
                                            {
                                                groupModel = ZalvaTec.Manager.ProjectManager.Instance.Project.GroupList[0];
                                            }
                                        }

                                        // The project is saved only when NewCommandCollection
                                        // reports success. The new command is not run for this
                                        // request.
                                        if (ZalvaTec.Manager.CommandManager.Instance.NewCommandCollection(commandName, true, groupModel.Id, "自动新建"))
                                        {
                                            ZalvaTec.Manager.ProjectManager.Instance.Save(true);
                                            ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【自动新建指令】指令名：<" + commandName + ">（来自" + session.RemoteEndPoint?.ToString() + "）");
                                        }
                                    }
                                    else
                                    {
                                        ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("指令名：<" + commandName + "> 未定义的指令名或指令名为空（来自" + session.RemoteEndPoint?.ToString() + "）");
                                    }
                                }
                            }
                            else
                            {
                                ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("指令名：NULL 未定义的指令名或指令名为空（来自" + session.RemoteEndPoint?.ToString() + "）");
                            }
                        }
                        catch (Exception exception)
                        {
                            ZalvaTec.Manager.DebugManager.Instance.LogErrorOutput("OnRequestReceived:" + exception.Message);
                        }
                    }
                    break;
                // Registers a client. session.Type is stored for OnSessionClosed to use in its
                // lookup and count. The IP is taken from the socket instead of the payload,
                // StartTime is set to now, the count for the type rises by one, and all listeners
                // are notified. The log adds the MAC address and volume only for XiriosServer
                // clients.
                case "CONN":
                    {
                        byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                        ClientModel connectDeviceModel = JsonConvert.DeserializeObject<ClientModel>(Encoding.Default.GetString(data));
                        session.Type = connectDeviceModel.Type;
                        connectDeviceModel.StartTime = DateTime.Now;
                        connectDeviceModel.IP = session.RemoteEndPoint.Address.ToString();
                        ZalvaTec.Manager.ClientManager.Instance.AddOrUpdate(connectDeviceModel, true);
                        ZalvaTec.Manager.ClientManager.Instance.UpdateConnectCount(connectDeviceModel.Type, 1);
                        ZalvaTec.Manager.ClientManager.Instance.NotifyAll(connectDeviceModel);

                        string str = "【客户端已连接】" + connectDeviceModel.IP + " ";
                        str += ProjectManager.GetClientType(connectDeviceModel.Type);
                        if (connectDeviceModel.Type == ClientModel.ClientType.XiriosServer)
                        {
                            str += "（" + connectDeviceModel.MacAddress + "）";
                            str += "Volume=" + connectDeviceModel.Volume;
                        }
                        str += " Ver=" + connectDeviceModel.Ver;

                        ZalvaTec.Manager.DebugManager.Instance.ClientOutput(str);
                    }
                    break;
                // Refreshes a client's details with updateTimeNow false. It does not change the
                // connect count or session.Type.
                case "INFO":
                    {
                        byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                        ClientModel dev = JsonConvert.DeserializeObject<ClientModel>(Encoding.Default.GetString(data));
                        dev.IP = session.RemoteEndPoint.Address.ToString();
                        ZalvaTec.Manager.ClientManager.Instance.AddOrUpdate(dev, updateTimeNow: false);
                        ZalvaTec.Manager.ClientManager.Instance.NotifyAll(dev);
                    }
                    break;
                // A volume report updates the stored volume for the socket's IP and forwards it to
                // listeners.
                case "VOLM":
                    {
                        byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                        ClientVolumeModel dev = JsonConvert.DeserializeObject<ClientVolumeModel>(Encoding.Default.GetString(data));
                        dev.IP = session.RemoteEndPoint.Address.ToString();
                        ClientManager.Instance.UpdateVolume(dev);
                        ClientManager.Instance.NotifyVolume(dev);
                    }
                    break;
                // Answers every PING with an empty-payload PONG, whatever the activation state.
                case "PING":
                    {
                        byte[] Data = Common.Helper.MakeHeader8ByteData("PONG", new object());
                        session.TrySend(Data, 0, Data.Length);
                    }
                    break;
                // Only CommandName is read from the JSON, and Func parses it as '#'-separated text
                // such as "Collection#Lights". Unlike the WebSocket path, there is no Basic/Pro
                // filter and no catch around Func here.
                case "FUNC":
                    {
                        byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                        string commandName = JsonConvert.DeserializeObject<CommandCollectionModel>(Encoding.Default.GetString(data)).CommandName;
                        this.Func(commandName);
                    }
                    break;
                // A null version is ignored. When auto-sync is on and the pad's UI version differs
                // from the project's, the UI is pushed to every pad, not only the sender.
                case "UPUI":
                    {
                        byte[] data = Convert.FromBase64String(Encoding.Default.GetString(requestInfo.Body));
                        UIVerModel ver = JsonConvert.DeserializeObject<UIVerModel>(Encoding.Default.GetString(data));
                        if (ver != null)
                        {
                            if (ProjectManager.Instance.IsAutoSyncUI && ProjectManager.Instance.Project.UIModel.Ver != ver.Ver)
                            {
                                UIManager.Instance.UpdateUIToAllPad();
                                DebugManager.Instance.InfoOutput("【自动同步UI】移动设备：" + session.RemoteEndPoint.Address.ToString());
                            }
                        }
                        break;
                    }  
            }
        }

        void OnLoadCCSFileFailed(string fileName)
        {

        }

        /// <summary>
        /// A project that is not activated first tries local activation with the stored serial
        /// number. Listeners receive the "LoadCCSSuccess" token with an empty payload. AutoRun runs
        /// here only if Start returns true and the state is Actived; OnlineActive reaches AutoRun
        /// through OnActiveResponse.
        /// </summary>
        void OnLoadCCSFileSuccess(string fileName)
        {
            if (ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.NotActive)
            {
                ZalvaTec.Manager.ActiveManager.Instance.LocalActive(ZalvaTec.Manager.RegManager.SerialNumber());
            }

            ZalvaTec.Manager.ProjectManager.Instance.UpdateAppTitle();
            WeakReferenceMessenger.Default.Send<string, string>("", "LoadCCSSuccess");
            if (ZalvaTec.Manager.ServerManager.Instance.Start() && ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Actived)
            {
                ZalvaTec.Manager.CommandManager.Instance.AutoRun();
            }
        }

        /// <summary>
        /// Only NotActive and the Actived/Basic/Pro group rewrite the menu label. OnlineActive and
        /// Trial enable the menu and keep the old label. OnlineActive also marks all clients
        /// activated and starts auto-run commands, but only while the server is Running. Trial logs
        /// the day count only when a trial record is found for the serial number.
        /// </summary>
        void OnActiveResponse(ActiveManager.ActiveStateType activeState, string serialNumber)
        {
            switch (activeState)
            {
                case ActiveManager.ActiveStateType.NotActive:
                    ActiveMenuName = "激活";
                    ActiveMenuEnabled = true;
                    ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【软件未激活】");
                    break;
                case ActiveManager.ActiveStateType.Actived:
                case ActiveManager.ActiveStateType.Basic:
                case ActiveManager.ActiveStateType.Pro:
                    ActiveMenuName = "已激活";
                    ActiveMenuEnabled = false;
                    ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【已激活】");
                    break;
                case ActiveManager.ActiveStateType.OnlineActive:
                    {
                        ZalvaTec.Manager.DebugManager.Instance.InfoOutput("【已在线激活】");
                        ActiveMenuEnabled = true;
                        if (ZalvaTec.Manager.ServerManager.Instance.State == ServerState.Running)
                        {
                            ZalvaTec.Manager.ServerManager.Instance.AllClientActived();
                            ZalvaTec.Manager.CommandManager.Instance.AutoRun();
                        }
                    }
                    break;
                case ActiveManager.ActiveStateType.Trial:
                    {
                        ActiveMenuEnabled = true;
                        TrialModel trialModel = ZalvaTec.Manager.ProjectManager.Instance.GetTrialSerialNumber(serialNumber);
                        if (trialModel != null)
                        {
                            ZalvaTec.Manager.DebugManager.Instance.InfoOutput(string.Format("【试用】{0}天", trialModel.Days));
                        }
                        break;
                    }
            }
        }

        void OnGalvaRaOutput(string msg)
        {
        }

        void OnOpenSettingsCommand()
        {
            SettingsView ui = new SettingsView();
            ui.ShowDialog();
        }

        /// <summary>
        /// Toggles the server based on its current state: Running stops it, NotInitialized only
        /// logs, and any other state starts it. The button text then follows from the start and
        /// stop events.
        /// </summary>
        void OnStartServerCommand()
        {
            switch (ZalvaTec.Manager.ServerManager.Instance.State)
            {
                case ServerState.NotInitialized:
                    ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("服务端没有初始化");
                    break;
                case ServerState.Running:
                    ZalvaTec.Manager.ServerManager.Instance.Stop();
                    break;
                default:
                    ZalvaTec.Manager.ServerManager.Instance.Start();
                    break;
            }
        }

        /// <summary>
        /// ShowDialog returns bool?, and WPF gives true or false once the dialog has closed.
        /// Running commands and the server are stopped before the blank project replaces the
        /// current one. CanCommandCreate is cleared in memory without saving the config. The file
        /// is reloaded only if SaveAs succeeds, and that reload restarts the server through
        /// OnLoadCCSFileSuccess; if SaveAs fails, the server stays stopped.
        /// </summary>
        void OnNewCommand()
        {
            SaveFileDialog ofd = new SaveFileDialog();
            ofd.DefaultExt = ".ccs";
            ofd.Title = "新建";
            ofd.Filter = "项目文件 (.ccs)|*.ccs";
            if ((bool)ofd.ShowDialog())
            {
                var filePath = ofd.FileName;
                ZalvaTec.Manager.CommandManager.Instance.StopAllCommand(true);
                ZalvaTec.Manager.ServerManager.Instance.Stop();
                ZalvaTec.Manager.ProjectManager.Instance.New("未命名项目");
                ZalvaTec.Manager.ConfigManager.Instance.Config.CanCommandCreate = false;
                if (ZalvaTec.Manager.ProjectManager.Instance.SaveAs(filePath))
                {
                    ZalvaTec.Manager.ProjectManager.Instance.LoadFromFile(filePath);
                }
            }
        }

        /// <summary>
        /// The history keeps the newest path first, holds at most 10 entries, and is saved only
        /// when it changes. With 10 entries, a new path is inserted at 0 and the oldest, now at
        /// index 10, is removed. A path already in the list keeps its place. Paths are added
        /// whatever the load outcome.
        /// </summary>
        void OnOpenCommand()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".ccs";
            dialog.Filter = "项目文件 (.ccs)|*.ccs";

            if ((bool)dialog.ShowDialog())
            {
                ZalvaTec.Manager.CommandManager.Instance.StopAllCommand(true);
                ZalvaTec.Manager.ProjectManager.Instance.LoadFromFile(dialog.FileName);

                if (ConfigManager.Instance.Config.History.FirstOrDefault(x => x == dialog.FileName) == null)
                {
                    ConfigManager.Instance.Config.History.Insert(0, dialog.FileName);
                    if (ConfigManager.Instance.Config.History.Count > 10)
                    {
                        ConfigManager.Instance.Config.History.RemoveAt(10);
                    }
                    ConfigManager.Instance.Save();
                }
            }
        }

        /// <summary>
        /// The file's existence is checked before commands are stopped, so a missing file leaves
        /// everything running. The history list is not changed.
        /// </summary>
        void OnOpenHistoryCommand(string path)
        {
            if (System.IO.File.Exists(path))
            {
                ZalvaTec.Manager.CommandManager.Instance.StopAllCommand(true);
                ZalvaTec.Manager.ProjectManager.Instance.LoadFromFile(path);
            }
            else
            {
                MessageBox.Show("文件不存在");
            }
        }

        /// <summary>
        /// Writes the current project to the chosen path without stopping commands or reloading.
        /// </summary>
        void OnSaveAsCommand()
        {
            SaveFileDialog ofd = new SaveFileDialog();
            ofd.DefaultExt = ".ccs";
            ofd.Title = "另存为";
            ofd.Filter = "项目文件 (.ccs)|*.ccs";
            if ((bool)ofd.ShowDialog())
            {
                var filePath = ofd.FileName;
                Console.WriteLine(filePath);
                ZalvaTec.Manager.ProjectManager.Instance.SaveAs(filePath);
            }
        }

        /// <summary>
        /// Choosing No leaves everything running. Yes stops commands with false, unlike the true
        /// used before loading a project, and then shuts the application down.
        /// </summary>
        public void QuitApp()
        {
            if (System.Windows.MessageBox.Show("确认退出?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                ZalvaTec.Manager.CommandManager.Instance.StopAllCommand(false);
                Application.Current.Shutdown();
            }
        }



        /// <summary>
        /// Takes text of the form "Name#arg1#arg2…", so arguments cannot contain '#'. A missing
        /// argument throws IndexOutOfRangeException to the caller, and unknown names do nothing.
        /// The Basic state blocks Volume and WellcomeSend; Collection, WakeUp, Shutdown and Switch
        /// are allowed there.
        /// </summary>
        void Func(string command)
        {
            if (ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ZalvaTec.Manager.ActiveManager.ActiveStateType.NotActive)
            {
                ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("执行失败：请先激活软件");
                return;
            }
            if (command == null)
            {
                Console.Write("Func:null");
                return;
            }
            var funcs = command.Split('#');
            string functionName = funcs[0];
            // Always runs with output enabled, whatever the command's IsOutput setting, unlike
            // SERV requests.
            if (functionName == "Collection")
            {
                var commandName = funcs[1];
                Common.Models.CommandCollectionModel ccm = ZalvaTec.Manager.CommandManager.Instance.SearchCommandCollectionModelWithName(commandName);
                if (ccm != null)
                {
                    RunCommandModel rc = new RunCommandModel(ccm, false, true, true);
                    ZalvaTec.Manager.CommandManager.Instance.CheckAndRunCommand(rc, CommandRunType.Run);
                }
            }
            else if (functionName == "WakeUp" || funcs[0] == "Shutdown")
            {
                var ipStr = funcs[1];
                if (functionName == "WakeUp")
                {
                    ZalvaTec.Manager.ClientManager.Instance.WakeUp(ipStr);
                }
                else
                {
                    ZalvaTec.Manager.ClientManager.Instance.Shutdown(ipStr);
                }
            }
            else if (funcs[0] == "Volume")
            {
                if (ZalvaTec.Manager.ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic)
                {
                    return;
                }
                var ip = funcs[1];
                var volume = funcs[2];
                ClientManager.Instance.SetVolume(ip, uint.Parse(volume));
            }
            else if (funcs[0] == "WellcomeSend")
            {
                if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic)
                {
                    return;
                }
                var ipStr = funcs[1];
                var port = funcs[2];
                var message = funcs[3];

                using var udp = new UdpClient();

                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(message);

                System.Net.IPAddress address = System.Net.IPAddress.Parse(ipStr);

                var endPoint = new System.Net.IPEndPoint(address, Convert.ToInt32(port));
                try
                {
                    udp.Send(buffer, buffer.Length, endPoint);
                }
                catch (Exception ex)
                {
                    ZalvaTec.Manager.DebugManager.Instance.ErrorOutput("【Udp】执行失败 （" + address + ":"+port +"）" + ex.Message);

                }
            }
            else if (funcs[0] == "Switch")
            {
                // The whole split array is passed on, including "Switch" at index 0.
                ZalvaTec.Manager.ExtensionManager.Instance.RunUIFunc(funcs);
            }
        }
    }
}
