/*
 * Hosts a SuperSocket server whose sessions are MyAppSession and whose incoming bytes are cut into
 * BinaryRequestInfo requests by ServerReceiveFilter, made by the default filter factory.
 */
using Common;
using ZalvaTec.Client;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using ZalvaTec.Server.Filter;
using log4net;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;

namespace ZalvaTec.Server
{
    class MyAppServer : AppServer<MyAppSession, BinaryRequestInfo>
    {
        public MyAppServer()
            : base(new DefaultReceiveFilterFactory<ServerReceiveFilter, BinaryRequestInfo>())
        {
        }
    }
}
