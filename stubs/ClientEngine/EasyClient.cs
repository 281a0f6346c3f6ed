// Stand-in for EasyClient of SuperSocket.ClientEngine 0.10, which no registry here serves; the socket work
// is done by AsyncTcpSession of the served SuperSocket.ClientEngine.Core 0.9.0.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SuperSocket.ProtoBase;

namespace SuperSocket.ClientEngine
{
    /// <summary>A TCP client whose received bytes are cut into packages by a filter and handed to a handler.</summary>
    public class EasyClient
    {
        /// <summary>A connect that has not ended by then counts as failed.</summary>
        private const int ConnectTimeout = 5000;

        private Action<byte[], int, int> receive;
        private AsyncTcpSession session;

        /// <summary>Raised when connecting, sending, receiving or handling a package fails.</summary>
        public event EventHandler<ErrorEventArgs> Error;

        public bool IsConnected => session != null && session.IsConnected;

        public void Initialize<TPackageInfo>(IReceiveFilter<TPackageInfo> filter, Action<TPackageInfo> handler)
            where TPackageInfo : IPackageInfo
        {
            receive = (data, offset, length) =>
            {
                foreach (var package in filter.Filter(data, offset, length))
                {
                    handler(package);
                }
            };
        }

        /// <summary>
        /// Connects; the task always ends: true when connected, false when the connection was refused or failed
        /// (Error has then been raised) or did not end within the time limit (the attempt is then dropped).
        /// </summary>
        public Task<bool> ConnectAsync(EndPoint remoteEndPoint)
        {
            if (receive == null)
            {
                throw new InvalidOperationException("This client has not been initialized.");
            }
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var newSession = new Session();
            newSession.Connected += (sender, e) => connected.TrySetResult(true);
            newSession.Closed += (sender, e) => connected.TrySetResult(false);
            newSession.Error += (sender, e) =>
            {
                Error?.Invoke(this, e);
                connected.TrySetResult(false);
            };
            newSession.DataReceived += (sender, e) =>
            {
                try
                {
                    receive(e.Data, e.Offset, e.Length);
                }
                catch (Exception ex)
                {
                    Error?.Invoke(this, new ErrorEventArgs(ex));
                }
            };
            session = newSession;
            newSession.Connect(remoteEndPoint);
            Task.Delay(ConnectTimeout).ContinueWith(t =>
            {
                if (connected.TrySetResult(false))
                {
                    newSession.Close();
                }
            });
            return connected.Task;
        }

        /// <summary>Sends; a session that is not connected, or drops while sending, raises Error.</summary>
        public void Send(byte[] data)
        {
            try
            {
                if (!IsConnected)
                {
                    throw new InvalidOperationException("The socket is not connected.");
                }
                session.Send(new ArraySegment<byte>(data));
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        public void Close()
        {
            session?.Close();
        }

        /// <summary>
        /// AsyncTcpSession whose connect always reports its end: 0.9.0's own Connect drops a Socket.ConnectAsync
        /// that completes at once, and then raises no event at all.
        /// </summary>
        private class Session : AsyncTcpSession
        {
            private Socket socket;

            public override void Connect(EndPoint remoteEndPoint)
            {
                socket = new Socket(remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                var e = new SocketAsyncEventArgs { RemoteEndPoint = remoteEndPoint };
                e.Completed += (sender, args) => Connected(args);
                if (!socket.ConnectAsync(e))
                {
                    Connected(e);
                }
            }

            /// <summary>Hands the connected socket to the session, which raises Connected and starts receiving, or Error.</summary>
            private void Connected(SocketAsyncEventArgs e)
            {
                ProcessConnect(socket, null, null, e.SocketError == SocketError.Success ? null : new SocketException((int)e.SocketError));
                e.Dispose();
            }

            /// <summary>Also drops a connect that is still pending.</summary>
            public override void Close()
            {
                if (!IsConnected)
                {
                    socket?.Dispose();
                }
                base.Close();
            }
        }
    }
}
