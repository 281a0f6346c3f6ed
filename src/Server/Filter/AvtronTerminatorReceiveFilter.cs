/*
 * Cuts the incoming byte stream into fixed 8-byte packages. Each becomes a StringPackageInfo with
 * a fixed key, the package bytes as hex text from Helper.ByteToHexStr, and an empty parameter
 * array.
 */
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
            int bytesRead;
            int len = (int)bufferStream.Length;
            byte[] buffer = new byte[len];
            int alreadyRead = 0;
            // Read may return fewer bytes than asked for, so reading repeats until it returns 0.
            while ((bytesRead = bufferStream.Read(buffer, alreadyRead, len - alreadyRead)) > 0)
            {
                alreadyRead += bytesRead;
            }
            string body = Common.Helper.ByteToHexStr(buffer);

            return new StringPackageInfo("AvtronSys&PrivoTec", body, new string[0]);
        }
    }
}
