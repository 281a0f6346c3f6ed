/*
 * Frames requests that start with an 8-byte header. The first four header bytes give the request
 * key as UTF-8 text, the next four give the body length, and the body is then copied out.
 */
using Common;
using SuperSocket.Common;
using SuperSocket.Facility.Protocol;
using SuperSocket.SocketBase.Protocol;
using System;
using System.Text;

namespace ZalvaTec.Server.Filter
{
    public class ServerReceiveFilter : FixedHeaderReceiveFilter<BinaryRequestInfo>
    {
        public ServerReceiveFilter() : base(0x08)
        { 
        
        }

        protected override int GetBodyLengthFromHeader(byte[] header, int offset, int length)
        {
            byte[] dataLength = new byte[4];
            Array.Copy(header, offset + 4, dataLength, 0, 4);

            // Bytes 4 to 7 become hex text parsed in base 16, which reads them big-endian: 00 00
            // 01 00 gives a 256-byte body.
            return Convert.ToInt32(Helper.ByteToHexStr(dataLength), 16);
        }


        protected override BinaryRequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length)
        {
            return new BinaryRequestInfo(Encoding.UTF8.GetString(header.Array, header.Offset, 4), bodyBuffer.CloneRange(offset, length));
        }
    }
}
