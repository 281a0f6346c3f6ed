// Stand-in for SuperSocket 1.6 (SuperSocket.SocketBase), which no registry here serves:
// a TCP server that makes one session per connection and cuts its bytes into requests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    public enum ServerState
    {
        NotInitialized,
        NotStarted,
        Running
    }

    /// <summary>
    /// Fewer reasons than SuperSocket 1.6, which also has TimeOut, ServerClosing, InternalError and
    /// Unknown; this stub never closes an idle session.
    /// </summary>
    public enum CloseReason
    {
        /// <summary>The server was stopped.</summary>
        ServerShutdown,
        /// <summary>The peer closed the connection.</summary>
        ClientClosing,
        /// <summary>A handler of the session's events threw.</summary>
        ApplicationError,
        /// <summary>Sending or receiving failed.</summary>
        SocketError,
        /// <summary>The bytes received could not be a request, or a request outgrew MaxRequestLength.</summary>
        ProtocolError
    }

    public abstract class AppServer<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
    {
        private readonly IReceiveFilterFactory<TRequestInfo> receiveFilterFactory;
        private readonly List<TAppSession> sessions = new List<TAppSession>();
        private ServerConfig config;
        private IPAddress address;
        private TcpListener listener;

        protected AppServer(IReceiveFilterFactory<TRequestInfo> receiveFilterFactory)
        {
            this.receiveFilterFactory = receiveFilterFactory;
        }

        public event Action<TAppSession> NewSessionConnected;
        public event Action<TAppSession, TRequestInfo> NewRequestReceived;
        public event Action<TAppSession, CloseReason> SessionClosed;

        public ServerState State { get; private set; }

        public int SessionCount
        {
            get { lock (sessions) return sessions.Count; }
        }

        public IEnumerable<TAppSession> GetAllSessions()
        {
            lock (sessions) return sessions.ToArray();
        }

        /// <summary>Takes the settings; false when Ip is not an IP address or Port is out of range.</summary>
        public bool Setup(ServerConfig config)
        {
            // Ip must parse as an address here, so "Any" is refused, while SuperSocket 1.6 takes
            // "Any" and "IPv6Any" as every local address.
            if (State != ServerState.NotInitialized || !IPAddress.TryParse(config.Ip, out address)
                || config.Port <= IPEndPoint.MinPort || config.Port > IPEndPoint.MaxPort)
            {
                return false;
            }
            this.config = config;
            State = ServerState.NotStarted;
            return true;
        }

        /// <summary>Listens on Ip:Port; false when that can't be bound (not this machine's address, port in use).</summary>
        public bool Start()
        {
            if (State != ServerState.NotStarted)
            {
                return false;
            }
            var newListener = new TcpListener(address, config.Port);
            try
            {
                newListener.Start();
            }
            catch (SocketException)
            {
                return false;
            }
            listener = newListener;
            State = ServerState.Running;
            _ = AcceptAsync(newListener);
            return true;
        }

        /// <summary>Stops listening and closes every session with ServerShutdown.</summary>
        public void Stop()
        {
            if (State != ServerState.Running)
            {
                return;
            }
            listener.Stop();
            listener = null;
            foreach (var session in GetAllSessions())
            {
                session.Close(CloseReason.ServerShutdown);
            }
            State = ServerState.NotStarted;
        }

        private async Task AcceptAsync(TcpListener acceptor)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await acceptor.AcceptSocketAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                if (listener != acceptor || (config.MaxConnectionNumber > 0 && SessionCount >= config.MaxConnectionNumber))
                {
                    socket.Close();
                    continue;
                }
                if (config.SendBufferSize > 0)
                {
                    socket.SendBufferSize = config.SendBufferSize;
                }
                var session = new TAppSession();
                session.Initialize(this, socket);
                lock (sessions) sessions.Add(session);
                _ = Task.Run(() => ServeAsync(session, receiveFilterFactory.CreateFilter()));
            }
        }

        private async Task ServeAsync(TAppSession session, IReceiveFilter<TRequestInfo> filter)
        {
            var reason = CloseReason.ClientClosing;
            try
            {
                NewSessionConnected?.Invoke(session);
                var buffer = new byte[4096];
                int received;
                while ((received = await session.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None).ConfigureAwait(false)) > 0)
                {
                    IList<TRequestInfo> requests;
                    try
                    {
                        requests = filter.Filter(buffer, 0, received);
                    }
                    catch (Exception)
                    {
                        reason = CloseReason.ProtocolError;
                        break;
                    }
                    if (config.MaxRequestLength > 0 && filter.LeftBufferSize > config.MaxRequestLength)
                    {
                        reason = CloseReason.ProtocolError;
                        break;
                    }
                    foreach (var request in requests)
                    {
                        NewRequestReceived?.Invoke(session, request);
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                reason = CloseReason.SocketError;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                reason = CloseReason.ApplicationError;
            }
            session.Close(reason);
        }

        internal void OnSessionClosed(TAppSession session, CloseReason reason)
        {
            lock (sessions) sessions.Remove(session);
            SessionClosed?.Invoke(session, reason);
        }
    }
}
