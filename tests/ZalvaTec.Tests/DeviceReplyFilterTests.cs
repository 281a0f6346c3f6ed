using SuperSocket.ClientEngine;
using SuperSocket.ProtoBase;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalvaTec.Manager;
using ZalvaTec.Server.Filter;

namespace ZalvaTec.Tests
{
    /// <summary>
    /// A device's reply on an outgoing TCP connection, cut by the filters MyEasyClient joins.
    /// </summary>
    public class DeviceReplyFilterTests : IDisposable
    {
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
            Assert.True(client.ConnectAsync(device.LocalEndpoint).Result);
            peer = device.AcceptTcpClient();
            foreach (byte[] read in reads)
            {
                peer.GetStream().Write(read, 0, read.Length);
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
            Reply(new AvtronTerminatorReceiveFilter(), new byte[] { 0x01, 0x02, 0x03 }, new byte[] { 0x04, 0x05, 0x06, 0x07, 0x08, 0xAA });

            StringPackageInfo package = Next();
            Assert.Equal("AvtronSys&PrivoTec", package.Key);
            Assert.Equal("0102030405060708", package.Body);
            Assert.False(packages.TryTake(out _, 200), "the ninth byte alone is no package");
        }
    }
}
