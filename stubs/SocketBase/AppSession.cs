// Stand-in for SuperSocket 1.6 (SuperSocket.SocketBase), which no registry here serves: one connection of an AppServer.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SuperSocket.SocketBase
{
    public abstract class AppSession<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
    {
        private readonly object sendLock = new object();
        private AppServer<TAppSession, TRequestInfo> server;
        private int closed;

        internal Socket Socket { get; private set; }

        public IPEndPoint RemoteEndPoint { get; private set; }

        public bool Connected => Socket != null && Volatile.Read(ref closed) == 0;

        internal void Initialize(AppServer<TAppSession, TRequestInfo> server, Socket socket)
        {
            this.server = server;
            Socket = socket;
            RemoteEndPoint = (IPEndPoint)socket.RemoteEndPoint;
        }

        /// <summary>Sends the bytes; false when the session is closed or the send fails (the session is then closed).</summary>
        public virtual bool TrySend(byte[] data, int offset, int length)
        {
            if (!Connected)
            {
                return false;
            }
            try
            {
                lock (sendLock)
                {
                    Socket.Send(data, offset, length, SocketFlags.None);
                }
                return true;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Close(CloseReason.SocketError);
                return false;
            }
        }

        /// <summary>Closes the connection once and raises the server's SessionClosed with the reason.</summary>
        internal void Close(CloseReason reason)
        {
            if (Interlocked.Exchange(ref closed, 1) == 1)
            {
                return;
            }
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
                // already reset by the peer
            }
            Socket.Close();
            server.OnSessionClosed((TAppSession)this, reason);
        }
    }
}
