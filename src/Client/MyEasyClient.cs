using System.Net;
using System.Text;
using Common;
using SuperSocket.ClientEngine;
using SuperSocket.ProtoBase;
using ZalvaTec.Manager;
using ZalvaTec.Server.Filter;

namespace ZalvaTec.Client
{
    /// <summary>
    /// Outgoing TCP connection to one device (IP:Port), kept and reused by ServerManager.SendTCP.
    /// The device's replies are cut by the PJLink filter on PJLink's port 4352, by the Avtron 8-byte filter
    /// on any other port, and shown in the console when IsOutput.
    /// </summary>
    public class MyEasyClient : EasyClient
    {
        private const int PJLinkPort = 4352;

        public string IP { get; }

        public int Port { get; }

        public bool IsOutput { get; }

        public MyEasyClient(string ip, int port, bool isOutput)
        {
            IP = ip;
            Port = port;
            IsOutput = isOutput;
            if (port == PJLinkPort)
            {
                Initialize(new PjlinkTerminatorReceiveFilter(), OnReceived);
            }
            else
            {
                Initialize(new AvtronTerminatorReceiveFilter(), OnReceived);
            }
        }

        /// <summary>
        /// Connects first when not connected (a failed connect raises Error and sends nothing), then sends
        /// the content as hex bytes or as UTF-8 text.
        /// </summary>
        public void ConnectAndSend(bool isHex, string content)
        {
            if (!IsConnected && !ConnectAsync(new IPEndPoint(IPAddress.Parse(IP), Port)).Result)
            {
                return;
            }
            Send(isHex ? Helper.HexStrToByte(content) : Encoding.UTF8.GetBytes(content));
        }

        private void OnReceived(StringPackageInfo package)
        {
            if (!IsOutput)
            {
                return;
            }
            string reply = package.Body;
            // The answer to PJLink's power query ("%1POWR=n") is told in words too
            if (package.Key == "PJLink" && reply.StartsWith("%1POWR=") && reply != "%1POWR=OK")
            {
                reply += "（" + ProjectManager.GetPJLinkStatus(reply) + "）";
            }
            DebugManager.Instance.FunctionInfoOutput("【TCP】回复（" + IP + ":" + Port + "） " + reply);
        }
    }
}
