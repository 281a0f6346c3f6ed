// Stand-in for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), which no registry here serves:
// the request type and the receive-filter contract that AppServer cuts each connection's bytes with.
using System.Collections.Generic;

namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>One request: a key and the bytes of its body.</summary>
    public class BinaryRequestInfo
    {
        public BinaryRequestInfo(string key, byte[] body)
        {
            Key = key;
            Body = body;
        }

        public string Key { get; }

        public byte[] Body { get; }
    }

    /// <summary>Cuts one connection's byte stream into requests; one filter per connection.</summary>
    public interface IReceiveFilter<TRequestInfo>
    {
        /// <summary>Takes the bytes just received and returns the requests they complete.
        /// Throws when the bytes cannot be a request.</summary>
        IList<TRequestInfo> Filter(byte[] data, int offset, int length);

        /// <summary>Bytes held back for a request not yet complete.</summary>
        int LeftBufferSize { get; }
    }

    public interface IReceiveFilterFactory<TRequestInfo>
    {
        IReceiveFilter<TRequestInfo> CreateFilter();
    }

    /// <summary>Makes a new TReceiveFilter for each connection.</summary>
    public class DefaultReceiveFilterFactory<TReceiveFilter, TRequestInfo> : IReceiveFilterFactory<TRequestInfo>
        where TReceiveFilter : IReceiveFilter<TRequestInfo>, new()
    {
        public IReceiveFilter<TRequestInfo> CreateFilter()
        {
            return new TReceiveFilter();
        }
    }
}
