// Stand-in for SuperSocket 1.6 (SuperSocket.Facility.Protocol and SuperSocket.Common), which no registry here serves:
// the fixed-header framing filter and the CloneRange helper that ServerReceiveFilter uses.
using System;
using System.Collections.Generic;
using System.IO;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.Facility.Protocol
{
    /// <summary>
    /// Frames of a fixed-size header followed by a body whose length the header tells.
    /// A frame may arrive in pieces, and one read may hold several frames.
    /// </summary>
    public abstract class FixedHeaderReceiveFilter<TRequestInfo> : IReceiveFilter<TRequestInfo>
    {
        private readonly int headerSize;
        private readonly List<byte> pending = new List<byte>();

        protected FixedHeaderReceiveFilter(int headerSize)
        {
            this.headerSize = headerSize;
        }

        protected abstract int GetBodyLengthFromHeader(byte[] header, int offset, int length);

        protected abstract TRequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length);

        public int LeftBufferSize => pending.Count;

        public IList<TRequestInfo> Filter(byte[] data, int offset, int length)
        {
            pending.AddRange(new ArraySegment<byte>(data, offset, length));
            var requests = new List<TRequestInfo>();
            while (pending.Count >= headerSize)
            {
                var header = new byte[headerSize];
                pending.CopyTo(0, header, 0, headerSize);
                int bodyLength = GetBodyLengthFromHeader(header, 0, headerSize);
                if (bodyLength < 0)
                {
                    throw new InvalidDataException("Negative body length in header.");
                }
                if (pending.Count - headerSize < bodyLength)
                {
                    break;
                }
                var body = new byte[bodyLength];
                pending.CopyTo(headerSize, body, 0, bodyLength);
                pending.RemoveRange(0, headerSize + bodyLength);
                requests.Add(ResolveRequestInfo(new ArraySegment<byte>(header), body, 0, bodyLength));
            }
            return requests;
        }
    }
}

namespace SuperSocket.Common
{
    public static class BinaryUtil
    {
        /// <summary>Copies length items from offset into a new array.</summary>
        public static T[] CloneRange<T>(this IList<T> source, int offset, int length)
        {
            var target = new T[length];
            for (int i = 0; i < length; i++)
            {
                target[i] = source[offset + i];
            }
            return target;
        }
    }
}
