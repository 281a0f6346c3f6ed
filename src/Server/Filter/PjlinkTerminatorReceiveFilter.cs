/*
 * Splits the incoming stream at each 0x0d byte and returns each piece as a StringPackageInfo keyed
 * PJLink, decoded as UTF-8, with no parameters.
 */
using Common;
using SuperSocket.ProtoBase;
using System.Linq;
using System.Text;

namespace ZalvaTec.Server.Filter
{
    public class PjlinkTerminatorReceiveFilter : SuperSocket.ProtoBase.TerminatorReceiveFilter<StringPackageInfo>
    {
        public PjlinkTerminatorReceiveFilter() : base(Helper.HexStrToByte("0d"))
        {

        }

        public override StringPackageInfo ResolvePackage(IBufferStream bufferStream)
        {
            // read binary data from buffer sequence
            string body = bufferStream.ReadString((int)bufferStream.Length - 1, Encoding.UTF8);

            return new StringPackageInfo("PJLink", body, new string[0]);
        }
    }
}
