// Stand-in for EasyClient of SuperSocket.ClientEngine 0.10, which no registry here serves; the socket work
// is done by AsyncTcpSession of the served SuperSocket.ClientEngine.Core 0.9.0.
using System;
using System.Net;
using System.Threading.Tasks;
using SuperSocket.ProtoBase;

namespace SuperSocket.ClientEngine
{
    /// <summary>A TCP client whose received bytes are cut into packages by a filter and handed to a handler.</summary>
    public class EasyClient
    {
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

        /// <summary>Connects; the task's result is false when the connection failed (Error has then been raised).</summary>
        public Task<bool> ConnectAsync(EndPoint remoteEndPoint)
        {
            if (receive == null)
            {
                throw new InvalidOperationException("This client has not been initialized.");
            }
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var newSession = new AsyncTcpSession();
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
            return connected.Task;
        }

        public void Send(byte[] data)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("The socket is not connected.");
            }
            session.Send(new ArraySegment<byte>(data));
        }

        public void Close()
        {
            session?.Close();
        }
    }
}
