/*
 * Keeps a SignalR hub connection to Common.Helper.HubUrl and reports this machine's number,
 * version and activation state to it. Init must run once before anything else. It builds the
 * connection, registers the handlers the server can call (activation changes, backup, project
 * name, remote console output, project JSON upload) and starts a 5-second timer. The timer calls
 * ConnectAsync until the Online call succeeds, and Connection_Closed turns the timer back on, so a
 * dropped link reconnects by itself. The isConnected flag decides whether the timer retries and
 * whether DebugOutput and OnlineActive send anything.
 */
using ZalvaTec.Models.Response;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace ZalvaTec.Manager
{
    /// <summary>
    /// 与服务端，通过WebSocket连接交互
    /// </summary>
    public class GarmeBexManager
    {
        #region 单例

        private static readonly Lazy<GarmeBexManager> _instance = new Lazy<GarmeBexManager>(() =>
        {
            return new GarmeBexManager();
        });

        #endregion

        /// <summary>
        /// Created once in Init. Every other member uses it, so none of them may run before Init.
        /// </summary>
        private HubConnection connection;
        private System.Timers.Timer ConnectNetworkTimer;
        /// <summary>
        /// True only between a successful Online call and the next Closed event or failed
        /// ConnectAsync. It is written from both the timer thread and SignalR callbacks.
        /// </summary>
        private bool isConnected = false; 

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public delegate void OnHandler();
        public static GarmeBexManager Instance
        {
            get { return _instance.Value; }
        }

        public void Init()
        {
            connection = new HubConnectionBuilder()
                .WithUrl(Common.Helper.HubUrl)
                .Build();

            connection.Closed += Connection_Closed;

            // Each activation message updates ActiveManager first and then reports the new state
            // through ResponseState, so the server receives the state after the change.
            connection.On("Deactive", () =>
            {
                ActiveManager.Instance.Deactived();
                ResponseStateAsync();
            });

            connection.On("Active", () =>
            {
                ActiveManager.Instance.Actived();
                ResponseStateAsync();
            });

            // Calls RegManager.SerialNumberRemove before switching ActiveManager to online
            // activation, then reports the new state.
            connection.On("OnlineActive", () =>
            {
                RegManager.SerialNumberRemove();
                ActiveManager.Instance.OnlineAcitved();
                ResponseStateAsync();
            });

            connection.On("Backup", () =>
            {
                // The upload runs on its own thread, so the hub callback returns at once.
                Thread updatethread = new Thread(ServerManager.Instance.UploadFile);
                updatethread.Start();
            });

            //连接成功之后，由网站触发。
            connection.On<string>("UpdateProjectName", (projectName) =>
            {
                // The rename applies only while the local socket server is running and the name
                // actually differs. Then the title and the project file are updated; repeating the
                // same name causes no save.
                if (ServerManager.Instance.State == SuperSocket.SocketBase.ServerState.Running && ProjectManager.Instance.Project.Name != projectName)
                {
                    ProjectManager.Instance.Project.Name = projectName;
                    ProjectManager.Instance.UpdateAppTitle();
                    ProjectManager.Instance.Save(true);
                }
            });

            // Lets the server write into the local console. When isError is true, ErrorOutput also
            // counts the message toward the error badge.
            connection.On<string, bool>("ZalvaTecDebugOutput", (info, isError) =>
            {
                if (!isError)
                    DebugManager.Instance.InfoOutput(info);
                else
                    DebugManager.Instance.ErrorOutput(info);
            });

            connection.On("UploadProjectJson", () =>
            {
                // The project is sent back as JSON through DebugOutput, so it reaches the server
                // only while isConnected is true.
                string json = JsonConvert.SerializeObject(ProjectManager.Instance.Project);
                DebugOutput(json);
            });





            // Polls every 5000 ms. The timer is on from the start and only a successful
            // ConnectAsync turns it off.
            ConnectNetworkTimer = new System.Timers.Timer()
            {
                Interval = 5000,
                Enabled = true
            };
            ConnectNetworkTimer.Elapsed += ConnectNetworkTimer_Elapsed;
        }

        /// <summary>
        /// On any close, with or without an exception, the link is marked down and the reconnect
        /// timer restarts.
        /// </summary>
        private Task Connection_Closed(Exception arg)
        {
            isConnected = false;
            ConnectNetworkTimer.Enabled = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs on a thread-pool thread. ConnectAsync catches its own errors, so a failed attempt
        /// only leaves isConnected false until the next tick.
        /// </summary>
        private void ConnectNetworkTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!isConnected)
            {
                ConnectAsync();
            }
        }

        /// <summary>
        /// async void: errors are caught and logged here, since nothing awaits it.
        /// </summary>
        private async void ResponseStateAsync()
        {
            try
            {
                await connection.InvokeAsync("ResponseState",
                    Common.Helper.MachineNumber,
                    ActiveManager.Instance.ActiveState);
            }
            catch (Exception e)
            {
                DebugManager.Instance.LogErrorOutput("【ResponseState】" + e.Message);
            }
        }

        public async Task ConnectAsync()
        {
            try
            {
                // The connection counts as up only after Online succeeds; if it fails, isConnected
                // stays false and the timer retries Online on the connection already started.
                if (connection.State == HubConnectionState.Disconnected)
                {
                    await connection.StartAsync();
                }
                // Online sends the machine number, the executing assembly's version and the
                // activation state; the fourth argument is null.
                await connection.InvokeAsync("Online",
                    Common.Helper.MachineNumber,
                    Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    ActiveManager.Instance.ActiveState,
                    null);
                ConnectNetworkTimer.Enabled = false;
                isConnected = true;
            }
            catch (Exception e)
            {
                // Failures are printed to the console stream only, not to DebugManager, so
                // repeated attempts every 5 seconds do not raise the error count.
                Console.WriteLine(e.ToString());
                isConnected=false;
            }

        }

        /// <summary>
        /// The call is awaited, and any failure is written only to the log file.
        /// </summary>
        public async Task UpdateClientListAsync(RCLientStatusModel csm)
        {
            try
            {
                await connection.InvokeAsync("UpdateClientList", csm);
            }
            catch (Exception e)
            {
                DebugManager.Instance.LogErrorOutput("【UpdateClientList】" + e.Message);
            }
        }

        /// <summary>
        /// Nothing is sent while disconnected. The returned task is not awaited, so the call
        /// returns before the server receives the text.
        /// </summary>
        public void DebugOutput(string info)
        {
            if (isConnected)
            {
                connection.InvokeAsync("DebugOutput", Common.Helper.MachineNumber, info);
            }

        }

        /// <summary>
        /// Sends nothing while isConnected is false. Otherwise the invocation starts without being
        /// awaited.
        /// </summary>
        public void OnlineActive()
        {
            if (isConnected)
            {
                connection.InvokeAsync("OnlineActive");
            }
        }

    }
}
