/*
 * Runs one WebSocket server through a lazily created singleton. It pushes tagged binary frames
 * built by Helper.MakeHeader8ByteData to connected sessions and relays incoming text through
 * events. Start must run before any send, because the send methods read the static ws. Each new
 * session first receives a snapshot: the project UI model, the full client list and every
 * extension switch status. A session counter updated atomically on connect and close lets most
 * broadcasts return early when nobody is connected.
 */
using Common;
using Common.Models.Client;
using Common.Models.Response;
using ZalvaTec.Models.Response;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using SuperSocket.SocketBase;
using SuperSocket.WebSocket;

namespace ZalvaTec.Manager
{
    public class WebSocketManager
    {
        private static WebSocketServer ws;

        /// <summary>
        /// Number of open sessions. It is changed only through Interlocked, in the connect and
        /// close handlers.
        /// </summary>
        private int count;

        private static readonly Lazy<WebSocketManager> _instance = new Lazy<WebSocketManager>(() => new WebSocketManager());

        public static WebSocketManager Instance => _instance.Value;



        /// <summary>
        /// These events are raised without a null check, so each needs a subscriber before the
        /// server starts or accepts connections.
        /// </summary>
        public delegate void OnHandler(WebSocketSession session, string msg);
        public event OnHandler OnWebSocketReceived;

        public delegate void OnNHandler();
        public event OnNHandler OnWebSocketStarted;

        public delegate void OnCHandler(WebSocketSession session, int count);
        public event OnCHandler OnWebSocketClosed;

        public event OnCHandler OnWebSocketConnected;


        public int Count => count;

        public void Start()
        {
            ws = new WebSocketServer();
            ws.NewMessageReceived += Ws_NewMessageReceived;
            ws.NewSessionConnected += Ws_NewSessionConnected;
            ws.SessionClosed += Ws_SessionClosed;
            ws.NewDataReceived += Ws_NewDataReceived;

            // Setup binds the port taken from ConfigManager. If it returns false, the server is
            // not started and OnWebSocketStarted is not raised.
            if (ws.Setup(ConfigManager.Instance.Config.WebSocketPort))
            {
                ws.Start();
                OnWebSocketStarted();
            }
        }

        public void Send(byte[] data)
        {
            if (count > 0)
            {
                if (ws != null)
                {
                    foreach (var session in ws.GetAllSessions())
                    {
                        // Each send is wrapped on its own, so an exception on one session is
                        // logged and the loop moves on to the others.
                        try
                        {
                            session.TrySend(data, 0, data.Length);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                }
            }
        }

        public void SendClient(ClientModel clientModel)
        {
            if (Count <= 0)
            {
                return;
            }


            // Wraps the single client in a list with UpdateAllClient set, and sends it under the
            // same CLIE tag as the full list sent on connect.
            RCLientStatusModel statusModel = new RCLientStatusModel
            {
                List = new ObservableCollection<ClientModel>() { clientModel },
                UpdateAllClient = true
            };

            byte[] data = Helper.MakeHeader8ByteData("CLIE", statusModel);
            foreach (var session in ws.GetAllSessions())
            {
                try
                {
                    session.TrySend(data, 0, data.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public void SendVolume(ClientVolumeModel volumeModel)
        {
            if (Count <= 0)
            {
                return;
            }

            // Only VolumeModel is filled in, and the message goes out under the VOLM tag.
            RCLientStatusModel res = new RCLientStatusModel
            {
                VolumeModel = volumeModel
            };

            byte[] data = Helper.MakeHeader8ByteData("VOLM", res);
            foreach (var session in ws.GetAllSessions())
            {
                try
                {
                    session.TrySend(data, 0, data.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public void SendSwitchStatus(RSwitchStatusModel rsm)
        {
            // This method has no session-count check and no per-session catch. With no sessions
            // the loop is empty, and an exception from TrySend reaches the caller.
            byte[] data = Helper.MakeHeader8ByteData("SWSW", rsm);
            foreach (var session in ws.GetAllSessions())
            {
                session.TrySend(data, 0, data.Length);
            }
        }

        private void Ws_NewDataReceived(WebSocketSession session, byte[] value)
        {

        }

        private void Ws_SessionClosed(WebSocketSession session, CloseReason value)
        {
            // The decremented value is passed on, so subscribers get the remaining session count
            // without reading Count again.
            int left = Interlocked.Decrement(ref count);
            OnWebSocketClosed(session, left);
            Console.WriteLine("closed=" + session.RemoteEndPoint.ToString());
        }

        private void Ws_NewSessionConnected(WebSocketSession session)
        {
            // Count rises before the snapshot is sent, so broadcasts gated on Count are not
            // skipped while this session is being initialized.
            int connected = Interlocked.Increment(ref count);
            // The snapshot is sent in this order: the UI model (IZUI), the full client list
            // (CLIE), one SWSW frame per extension status, and only then OnWebSocketConnected.
            byte[] b = Helper.MakeHeader8ByteData("IZUI", ProjectManager.Instance.Project.UIModel);
            session.TrySend(b, 0, b.Length);

            RCLientStatusModel statusModel = new RCLientStatusModel
            {
                List = ProjectManager.Instance.Project.ClientList,
                UpdateAllClient = true
            };

            b = Helper.MakeHeader8ByteData("CLIE", statusModel);
            session.TrySend(b, 0, b.Length);

            var list = ExtensionManager.Instance.GetStatus();
            foreach (var item in list)
            {
                b = Helper.MakeHeader8ByteData("SWSW", item);
                session.TrySend(b, 0, b.Length);
            }

            OnWebSocketConnected(session, connected);
        }

        private void Ws_NewMessageReceived(WebSocketSession session, string value)
        {
            // Text frames are passed unchanged, together with their session, to
            // OnWebSocketReceived.
            OnWebSocketReceived(session, value);
        }
    }
}
