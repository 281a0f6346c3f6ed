using SuperSocket.ClientEngine;
using SuperSocket.ProtoBase;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalvaTec.Client;
using ZalvaTec.Manager;
using ZalvaTec.Server.Filter;

namespace ZalvaTec.Tests
{
    /// <summary>
    /// A device's reply on an outgoing TCP connection, cut by the filters MyEasyClient joins.
    /// </summary>
    public class DeviceReplyFilterTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, so tests don't collide on a fixed one.
        /// </summary>
        private readonly TcpListener device = new TcpListener(IPAddress.Loopback, 0);
        private readonly EasyClient client = new EasyClient();
        private readonly BlockingCollection<StringPackageInfo> packages = new BlockingCollection<StringPackageInfo>();
        private TcpClient peer;

        public void Dispose()
        {
            client.Close();
            peer?.Dispose();
            device.Stop();
        }

        /// <summary>
        /// Connects through the filter, then the device sends its reply in the given reads.
        /// </summary>
        private void Reply(IReceiveFilter<StringPackageInfo> filter, params byte[][] reads)
        {
            device.Start();
            client.Initialize(filter, (StringPackageInfo p) => packages.Add(p));
            var connect = client.ConnectAsync(device.LocalEndpoint);
            // The wait is bounded so a failed connect fails the test instead of hanging it.
            Assert.True(connect.Wait(10000) && connect.Result);
            peer = device.AcceptTcpClient();
            foreach (byte[] read in reads)
            {
                peer.GetStream().Write(read, 0, read.Length);
                // The pause makes it likelier that each array reaches the client as its own read,
                // so a reply split across reads is actually tested.
                Thread.Sleep(50);
            }
        }

        private StringPackageInfo Next()
        {
            Assert.True(packages.TryTake(out var package, 5000), "no package");
            return package;
        }

        [Fact]
        public void PJLinkReply_IsCutAtCarriageReturn_AndReadAsPowerStatus()
        {
            // The first read holds one whole reply plus the start of the next; the second read
            // completes it, so exactly two packages come out, each without the "\r".
            Reply(new PjlinkTerminatorReceiveFilter(), Encoding.ASCII.GetBytes("%1POWR=1\r%1PO"), Encoding.ASCII.GetBytes("WR=0\r"));

            StringPackageInfo first = Next();
            Assert.Equal("PJLink", first.Key);
            Assert.Equal("%1POWR=1", first.Body);
            Assert.Equal("Power-on (lamp-on) status", ProjectManager.GetPJLinkStatus(first.Body));
            Assert.Equal("Power-off (standby) status", ProjectManager.GetPJLinkStatus(Next().Body));
        }

        [Fact]
        public void AvtronReply_IsCutIntoEightBytes_AsHex()
        {
            // Nine bytes in two reads: the first eight make one package, "0102030405060708", and
            // 0xAA waits for seven more that never come.
            Reply(new AvtronTerminatorReceiveFilter(), new byte[] { 0x01, 0x02, 0x03 }, new byte[] { 0x04, 0x05, 0x06, 0x07, 0x08, 0xAA });

            StringPackageInfo package = Next();
            Assert.Equal("AvtronSys&PrivoTec", package.Key);
            Assert.Equal("0102030405060708", package.Body);
            Assert.False(packages.TryTake(out _, 200), "the ninth byte alone is no package");
        }

        /// <summary>
        /// A TCP step (ServerManager.SendTCP) connects, sends its hex content, and ends when the device refuses.
        /// </summary>
        [Fact]
        public void TcpStep_SendsHexContent_AndEndsOnRefusal()
        {
            device.Start();
            int port = ((IPEndPoint)device.LocalEndpoint).Port;
            var step = new MyEasyClient("127.0.0.1", port, false);
            // Task.Run with a timeout bounds ConnectAndSend in case it blocks.
            Assert.True(Task.Run(() => step.ConnectAndSend(true, "AA 0D")).Wait(10000));
            peer = device.AcceptTcpClient();
            var read = new byte[2];
            Assert.Equal(2, peer.GetStream().Read(read, 0, 2));
            Assert.Equal(new byte[] { 0xAA, 0x0D }, read);
            step.Close();

            // With the listener stopped the port refuses, so the second connect fails and must be
            // reported through Error rather than thrown.
            device.Stop();
            var refused = new MyEasyClient("127.0.0.1", port, false);
            Exception error = null;
            refused.Error += (sender, e) => error = e.Exception;
            Assert.True(Task.Run(() => refused.ConnectAndSend(false, "x")).Wait(10000));
            Assert.NotNull(error);
        }
    }
}
