// Stand-in for SuperSocket.WebSocket 1.6, which no registry here serves; the RFC 6455 work is done by the
// served WebSocketSharp-netstandard. Clients connect to ws://host:port/.
using System;
using System.Collections.Generic;
using System.Net;
using SuperSocket.SocketBase;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperSocket.WebSocket
{
    public class WebSocketSession
    {
        private readonly WebSocketSharp.WebSocket socket;

        internal WebSocketSession(WebSocketSharp.WebSocket socket, IPEndPoint remoteEndPoint)
        {
            this.socket = socket;
            RemoteEndPoint = remoteEndPoint;
        }

        public IPEndPoint RemoteEndPoint { get; }

        /// <summary>Sends the bytes as one binary message; false when the session is not open.</summary>
        public bool TrySend(byte[] data, int offset, int length)
        {
            if (socket.ReadyState != WebSocketState.Open)
            {
                return false;
            }
            var message = new byte[length];
            Array.Copy(data, offset, message, 0, length);
            socket.Send(message);
            return true;
        }
    }

    public class WebSocketServer
    {
        private readonly List<WebSocketSession> sessions = new List<WebSocketSession>();
        private WebSocketSharp.Server.WebSocketServer server;

        public event Action<WebSocketSession> NewSessionConnected;
        public event Action<WebSocketSession, CloseReason> SessionClosed;
        /// <summary>A text message.</summary>
        public event Action<WebSocketSession, string> NewMessageReceived;
        /// <summary>A binary message.</summary>
        public event Action<WebSocketSession, byte[]> NewDataReceived;

        /// <summary>Prepares to listen on every address at the port; false when the port is out of range.</summary>
        public bool Setup(int port)
        {
            if (port <= IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
            {
                return false;
            }
            server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Any, port);
            server.AddWebSocketService<Connection>("/", connection => connection.Server = this);
            return true;
        }

        /// <summary>False when not set up or the port can't be listened on.</summary>
        public bool Start()
        {
            if (server == null)
            {
                return false;
            }
            try
            {
                server.Start();
                return server.IsListening;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public IEnumerable<WebSocketSession> GetAllSessions()
        {
            lock (sessions) return sessions.ToArray();
        }

        /// <summary>One WebSocket connection, as websocket-sharp reports it.</summary>
        private class Connection : WebSocketBehavior
        {
            private WebSocketSession session;

            internal WebSocketServer Server { get; set; }

            protected override void OnOpen()
            {
                session = new WebSocketSession(Context.WebSocket, Context.UserEndPoint);
                lock (Server.sessions) Server.sessions.Add(session);
                Server.NewSessionConnected?.Invoke(session);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                {
                    Server.NewMessageReceived?.Invoke(session, e.Data);
                }
                else if (e.IsBinary)
                {
                    Server.NewDataReceived?.Invoke(session, e.RawData);
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
                if (session == null)
                {
                    return;
                }
                lock (Server.sessions) Server.sessions.Remove(session);
                Server.SessionClosed?.Invoke(session, e.WasClean ? CloseReason.ClientClosing : CloseReason.SocketError);
            }
        }
    }
}
