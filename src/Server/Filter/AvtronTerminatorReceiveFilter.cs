using SuperSocket.ProtoBase;
using System.Linq;

namespace ZalvaTec.Server.Filter
{
    public class AvtronTerminatorReceiveFilter : SuperSocket.ProtoBase.FixedSizeReceiveFilter<StringPackageInfo>
    {
        public AvtronTerminatorReceiveFilter() : base(0x08)
        {
        }
        public override StringPackageInfo ResolvePackage(IBufferStream bufferStream)
        {
            // read binary data from buffer sequence
            int bt;
            int len = (int)bufferStream.Length;
            byte[] buffer = new byte[len];
            int alreadyRead = 0;
            while ((bt = bufferStream.Read(buffer, alreadyRead, len - alreadyRead)) > 0)
            {
                alreadyRead += bt;
            }
            string body = Common.Helper.ByteToHexStr(buffer);

            return new StringPackageInfo("AvtronSys&PrivoTec", body, new string[0]);
        }
    }
}
