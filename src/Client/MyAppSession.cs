using Common.Models.Client;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;

namespace ZalvaTec.Client
{
    /// <summary>
    /// One connection to the socket server: a hall PC or a pad, told apart by Type once it has sent CONN.
    /// </summary>
    public class MyAppSession : AppSession<MyAppSession, BinaryRequestInfo>
    {
        public ClientModel.ClientType Type { get; set; }
    }
}
