/*
 * Runs the TCP server that remote clients connect to, built on SuperSocket, and relays its session
 * events through the manager's own events. Start reads address, port and idle settings from
 * ConfigManager, replaces any previous server, and attaches the forwarding handlers only once the
 * new server has started. Stop closes the outgoing TCP clients first and then the server. The send
 * methods walk the live sessions, frame a payload with Helper.MakeHeader8ByteData under a
 * four-letter key and call TrySend, picking targets by remote address or session Type. A separate
 * list of outgoing TCP clients is kept per IP and port, so repeated SendTCP calls reuse one
 * connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows;
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using Common.Models.Response;
using ZalvaTec.Client;
using ZalvaTec.Server;
using log4net;
using SuperSocket.ClientEngine;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;

namespace ZalvaTec.Manager
{
    public class ServerManager
    {
        /// <summary>
        /// These handler signatures match the server's NewRequestReceived, NewSessionConnected and
        /// SessionClosed events, so OnReceived, OnConnected and OnClosed can pass their arguments
        /// straight through.
        /// </summary>
        public delegate void OnRequestReceivedHandler(MyAppSession session, BinaryRequestInfo requestInfo);
        public delegate void OnSessionConnectedHandler(MyAppSession session);
        public delegate void OnHandler();
        public delegate void OnSessionHandler(MyAppSession session, CloseReason value);
        public event OnHandler OnServerStartSuccess;
        public event OnHandler OnServerStartFailed;
        public event OnHandler OnServerStoped;
        public event OnSessionConnectedHandler OnSessionConnected;
        public event OnSessionHandler OnSessionClosed;
        public event OnRequestReceivedHandler OnRequestReceived;

        /// <summary>
        /// Null until the first Start. State treats null as not initialized and GetSessionCount
        /// treats it as zero sessions. Each Start replaces it with a fresh instance.
        /// </summary>
        private MyAppServer appServer;
        /// <summary>
        /// Lazy creates the one shared instance on first access. Its default mode is thread-safe,
        /// so concurrent first calls still yield a single manager.
        /// </summary>
        public static ServerManager Instance => _instance.Value;
        private static readonly Lazy<ServerManager> _instance = new Lazy<ServerManager>(() =>
        {
            return new ServerManager();
        });

        /// <summary>
        /// 获得所有连接的设备
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MyAppSession> GetAllSessions()
        {
            return appServer.GetAllSessions();
        }

        /// <summary>
        /// 获得所有连接的设备数量
        /// </summary>
        /// <returns></returns>
        public int GetSessionCount()
        {
            if (appServer == null)
            {
                return 0;
            }
            return appServer.SessionCount;
        }

        /// <summary>
        /// 服务器状态
        /// </summary>
        public ServerState State
        {
            get
            {
                if (appServer == null)
                {
                    return ServerState.NotInitialized;
                }
                return appServer.State;
            }
        }

        public string IP
        {
            get
            {
                return ConfigManager.Instance.Config.IP;
            }
        }

        public int Port
        {
            get
            {
                return ConfigManager.Instance.Config.Port;
            }
        }
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            // MaxRequestLength and SendBufferSize are both 1024 * 200 = 204800 bytes, and at most
            // 500 sessions are accepted. ClearIdleSession is false, so the server does not close
            // sessions for being idle. KeepAliveTime 5 and KeepAliveInterval 1 set the TCP
            // keep-alive timing in seconds.
            SuperSocket.SocketBase.Config.ServerConfig tConfig = new SuperSocket.SocketBase.Config.ServerConfig
            {
                Name = "ZalvaTec",
                ServerTypeName = "ZalvaTec",
                ClearIdleSession = false,
                ClearIdleSessionInterval = ConfigManager.Instance.Config.ClearIdleSessionInterval,
                IdleSessionTimeOut = ConfigManager.Instance.Config.IdleSessionTimeOut,
                MaxRequestLength = 1024 * 200,
                SendBufferSize = 1024 * 200,
                Port = ConfigManager.Instance.Config.Port,
                MaxConnectionNumber = 500,
                KeepAliveTime = 5,
                KeepAliveInterval = 1,
                DisableSessionSnapshot = true,
                Ip = ConfigManager.Instance.Config.IP
            };

            // A previous server is stopped and unhooked before it is replaced, so a restart does
            // not leave old handlers attached or raise events twice for the same manager.
            if (appServer != null)
            {
                appServer.Stop();
                appServer.NewSessionConnected -= OnConnected;
                appServer.NewRequestReceived -= OnReceived;
                appServer.SessionClosed -= OnClosed;
            }
            appServer = new MyAppServer();
            // A failure in Setup or in Start raises OnServerStartFailed and returns false. The new
            // server still stays in appServer, so State reports its state rather than
            // NotInitialized.
            if (!appServer.Setup(tConfig))
            {
                OnServerStartFailed();
                DebugManager.Instance.ErrorOutput("服务端设置失败");
                return false;
            }
            if (!appServer.Start())
            {
                OnServerStartFailed();
                DebugManager.Instance.ErrorOutput("服务端启动失败，请检查IP是否正确");
                return false;
            }
            // Handlers are attached only after Start succeeds, so a server that failed to start
            // never forwards session events.
            appServer.NewSessionConnected += OnConnected;
            appServer.NewRequestReceived += OnReceived;
            appServer.SessionClosed += OnClosed;
            DebugManager.Instance.InfoOutput("【服务端已启动】" + ConfigManager.Instance.Config.IP + ":" + tConfig.Port);
            OnServerStartSuccess();
            return true;
        }

        /// <summary>
        /// Each forwarding handler raises the matching public event with the same arguments. It
        /// runs synchronously on the thread that raised the server event.
        /// </summary>
        private void OnClosed(MyAppSession session, CloseReason value)
        {
            OnSessionClosed(session, value);
        }

        private void OnReceived(MyAppSession session, BinaryRequestInfo requestInfo)
        {
            OnRequestReceived(session, requestInfo);
        }

        private void OnConnected(MyAppSession session)
        {
            OnSessionConnected(session);
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public void Stop()
        {
            // Outgoing TCP clients are closed and forgotten before the server stops; a later
            // SendTCP starts a new list.
            ClearAllTcpClient();
            if (appServer != null)
            {
                appServer.Stop();
            }
            DebugManager.Instance.InfoOutput("【服务端已停止】");
            OnServerStoped();
        }

        /// <summary>
        /// 向指定客户端发送命令
        /// </summary>
        public bool SendToClient(string ip, string key, object fmd, bool isOutput)
        {
            // The flag becomes true once any session matches the IP, so the method returns true
            // whenever at least one send was attempted.
            bool isSent = false;
            // Matching uses only the remote address string, so every session from that address
            // receives the command. The payload is rebuilt for each match.
            foreach (MyAppSession session in appServer.GetAllSessions())
            {
                if (session.RemoteEndPoint.Address.ToString() == ip)
                {
                    byte[] bytes = Helper.MakeHeader8ByteData(key, fmd);
                    session.TrySend(bytes, 0, bytes.Length);
                    isSent = true;
                }
            }
            if (!isSent)
            {
                // When isOutput is false, a miss returns false silently. Otherwise the failure is
                // logged under the function name that CommandManager derives from fmd.
                if (isOutput)
                {
                    DebugManager.Instance.ErrorOutput(CommandManager.Instance.GetFunctionName(fmd) + "：执行失败 主机没有连接（" + ip + "）");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 当开关状态发生变化时向全部Pad发送状态改变
        /// </summary>
        /// <param name="model"></param>
        public void SendSwitchStatus(RSwitchStatusModel model)
        {
            if (appServer == null)
            {
                return;
            }
            // Sessions whose Type is SERVER are skipped; every other session receives the status
            // under the SWSW key.
            foreach (MyAppSession session in GetAllSessions())
            {
                if (session.Type != ClientModel.ClientType.SERVER)
                {
                    byte[] bytes = Helper.MakeHeader8ByteData("SWSW", model);
                    session.TrySend(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// 关闭所有连接机器
        /// </summary>
        public void AllClientShutdown()
        {
            foreach (MyAppSession session in GetAllSessions())
            {
                var ip = session.RemoteEndPoint.Address.ToString();
                // The configured server IP and loopback are excluded, so the machine hosting this
                // server is not sent the shutdown. Each command carries the target's own IP.
                if (ip != ConfigManager.Instance.Config.IP && ip != "127.0.0.1")
                {
                    FunctionClientModel hardWord = new FunctionClientModel(ip, FunctionBaseModel.FunctionType.SHUTDOWN);
                    var bytes = Helper.MakeHeader8ByteData("CMMD", hardWord);
                    session.TrySend(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// 激活所有Windows
        /// </summary>
        public void AllClientActived()
        {
            // Unlike shutdown and reboot, no address is excluded here: every session, local ones
            // included, receives the ACTI key with an empty object payload.
            foreach (MyAppSession session in GetAllSessions())
            {
                var bytes = Helper.MakeHeader8ByteData("ACTI", new object());
                session.TrySend(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// 重启所有连接机器
        /// </summary>
        public void AllClientReboot()
        {
            foreach (MyAppSession session in GetAllSessions())
            {
                var ip = session.RemoteEndPoint.Address.ToString();
                // Uses the same exclusion as AllClientShutdown, so the host machine is not
                // rebooted.
                if (ip != ConfigManager.Instance.Config.IP && ip != "127.0.0.1")
                {
                    FunctionClientModel hardWord = new FunctionClientModel(ip, FunctionBaseModel.FunctionType.REBOOT);
                    var bytes = Helper.MakeHeader8ByteData("CMMD", hardWord);
                    session.TrySend(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// 唤醒所有界面
        /// </summary>
        public void AllClientWakeUp()
        {
            // Works from the project's configured client list rather than from live sessions, so
            // machines with no open session can be reached. Entries without a valid MAC address
            // are skipped.
            foreach (ClientModel clientModel in ProjectManager.Instance.Project.ClientList)
            {
                if (clientModel.MacAddress != null && Helper.IsValidMac(clientModel.MacAddress))
                {
                    ClientManager.Instance.WakeUp(clientModel.MacAddress);
                }
            }
        }

        /// <summary>
        /// Tcp客户端列表
        /// </summary>
        private readonly List<MyEasyClient> TcpClientList = new List<MyEasyClient>();
        /// <summary>
        /// 发送Tcp消息
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public void SendTCP(string ip, int port, bool isHex, string content, bool isOutput)
        {

            // Clients are keyed by IP and port. An existing client is reused and keeps its own
            // IsOutput flag, so a later call's isOutput only takes effect when a new client is
            // created.
            for (int i = 0; i < TcpClientList.Count; i++)
            {
                var item = TcpClientList[i];
                if (item.IP == ip && item.Port == port)
                {
                    item.ConnectAndSend(isHex, content);
                    return;
                }
            }

            // The new client is registered before its first send, so the next call for the same
            // endpoint finds and reuses it.
            var tcpClient = new MyEasyClient(ip, port, isOutput);
            TcpClientList.Add(tcpClient);
            // On error the client is closed but stays in the list. The next SendTCP for that
            // endpoint calls ConnectAndSend on it again, and ClearIdelTcpClient drops it while
            // IsConnected is false.
            tcpClient.Error += (sender, e) =>
            {
                if (tcpClient.IsOutput)
                {
                    DebugManager.Instance.FunctionErrorOutput("【TCP】执行失败（" + tcpClient.IP + ":" + tcpClient.Port + "） Error=" + e.Exception.Message);
                }
                tcpClient.Close();
            };
            tcpClient.ConnectAndSend(isHex, content);
        }

        /// <summary>
        /// 清理所有Tcp连接
        /// </summary>
        private void ClearAllTcpClient()
        {
            for (int i = 0; i < TcpClientList.Count; i++)
            {
                TcpClientList[i].Close();
            }
            TcpClientList.Clear();
        }

        /// <summary>
        /// 清理空闲的Tcp
        /// </summary>
        public void ClearIdelTcpClient()
        {
            for (int i = 0; i < TcpClientList.Count; i++)
            {
                // After RemoveAt, the next element shifts into slot i, and i-- makes the loop test
                // that slot again. Example: with [A, B] and A disconnected, A is removed, i goes
                // from 0 to -1 and back to 0, and B is tested.
                if (!TcpClientList[i].IsConnected)
                {
                    TcpClientList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public void UploadFile()
        {
            // The project file path comes from RegManager. If the file is missing, the failure is
            // logged and nothing is uploaded.
            var excuteFilePath = RegManager.ProjectFilePath();
            var url = Helper.WebApiUrl + "/api/File";
            if (!new FileInfo(excuteFilePath).Exists)
            {
                DebugManager.Instance.ErrorOutput("上传失败，找不到文件。 " + excuteFilePath);
                return;
            }
            using (var httpClient = new HttpClient())
            {
                // The file is posted as the multipart field files, named after the machine number
                // with a .ccs extension. Both the field name and the file name are quoted
                // explicitly.
                var formData = new MultipartFormDataContent();
                var fileName = ProjectManager.Instance.MachineNumber + ".ccs";

                // File.ReadAllBytes runs before the try block, so a read error propagates to the
                // caller instead of being reported as a network failure.
                formData.Add(new ByteArrayContent(File.ReadAllBytes(excuteFilePath)), "\"files\"", "\"" + fileName + "\"");
                try
                {
                    // .Result blocks the calling thread until the upload finishes. Only status 200
                    // counts as success, and any exception from the request is reported as a
                    // network problem.
                    var response = httpClient.PostAsync(url, formData).Result;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        GarmeBexManager.Instance.DebugOutput("【上传成功】" + excuteFilePath);
                    }
                    else
                    {
                        DebugManager.Instance.ErrorOutput("上传失败 " + excuteFilePath);
                    }
                }
                catch
                {
                    DebugManager.Instance.ErrorOutput("上传失败，请检查网络状态");
                }
            }
        }
    }
}
