using Common;
using Common.Models.Command;
using Newtonsoft.Json;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalvaTec.Server;

namespace ZalvaTec.Tests
{
    /// <summary>
    /// The program's socket server (MyAppServer with ServerReceiveFilter) receiving frames made by
    /// Helper.MakeHeader8ByteData, as the pads and host PCs send them.
    /// </summary>
    public class SocketServerTests : IDisposable
    {
        private readonly MyAppServer server = new MyAppServer();
        private readonly BlockingCollection<BinaryRequestInfo> requests = new BlockingCollection<BinaryRequestInfo>();
        private readonly TcpClient client = new TcpClient();

        public SocketServerTests()
        {
            // Binding port 0 and stopping again yields a port that is free right now for the
            // server to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // MaxRequestLength is far above these frames, so none is refused as a ProtocolError.
            Assert.True(server.Setup(new ServerConfig { Ip = "127.0.0.1", Port = port, MaxRequestLength = 204800 }));
            Assert.True(server.Start());
            // The handler is attached before the client connects, so no request can arrive
            // unobserved.
            server.NewRequestReceived += (session, request) => requests.Add(request);
            client.Connect(IPAddress.Loopback, port);
        }

        public void Dispose()
        {
            client.Dispose();
            server.Stop();
        }

        private BinaryRequestInfo Next()
        {
            Assert.True(requests.TryTake(out var request, 5000), "no request received");
            return request;
        }

        /// <summary>
        /// The body decoded as MainWindowViewModel.OnRequestReceived does.
        /// </summary>
        private static T Body<T>(BinaryRequestInfo request)
        {
            byte[] data = Convert.FromBase64String(Encoding.Default.GetString(request.Body));
            return JsonConvert.DeserializeObject<T>(Encoding.Default.GetString(data));
        }

        /// <summary>
        /// 0 sends the frame whole, 5 cuts inside the 8-byte header, and 12 cuts inside the body.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(5)]
        [InlineData(12)]
        public void Frame_IsReceivedAsKeyAndBody_WholeOrInTwoPieces(int split)
        {
            byte[] frame = Helper.MakeHeader8ByteData("SERV", new ServerRunCommandCollectionModel { CommandName = "AllOpen", Tag = 3 });

            if (split > 0)
            {
                client.GetStream().Write(frame, 0, split);
                // Flush and sleep so the first piece arrives alone; no request may come from an
                // incomplete frame.
                client.GetStream().Flush();
                Thread.Sleep(100);
                Assert.Empty(requests);
            }
            client.GetStream().Write(frame, split, frame.Length - split);

            BinaryRequestInfo request = Next();
            Assert.Equal("SERV", request.Key);
            var model = Body<ServerRunCommandCollectionModel>(request);
            Assert.Equal("AllOpen", model.CommandName);
            Assert.Equal(3, model.Tag);
        }

        [Fact]
        public void TwoFramesInOneSend_AreTwoRequests()
        {
            // An empty object gives a frame with a tiny body, checking that short frames are cut
            // correctly as well.
            byte[] first = Helper.MakeHeader8ByteData("PING", new object());
            byte[] second = Helper.MakeHeader8ByteData("FUNC", new { CommandName = "Collection#Test" });
            byte[] both = new byte[first.Length + second.Length];
            first.CopyTo(both, 0);
            second.CopyTo(both, first.Length);

            client.GetStream().Write(both, 0, both.Length);

            Assert.Equal("PING", Next().Key);
            BinaryRequestInfo func = Next();
            Assert.Equal("FUNC", func.Key);
            // The anonymous body is read as CommandCollectionModel by matching property names.
            Assert.Equal("Collection#Test", Body<Common.Models.CommandCollectionModel>(func).CommandName);
        }
    }
}
