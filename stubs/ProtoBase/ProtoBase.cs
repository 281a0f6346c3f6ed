// Stand-in for SuperSocket.ProtoBase 1.7, which no registry here serves: the package filters EasyClient cuts replies with.
using System;
using System.Collections.Generic;
using System.Text;

namespace SuperSocket.ProtoBase
{
    public interface IPackageInfo
    {
    }

    public class StringPackageInfo : IPackageInfo
    {
        public StringPackageInfo(string key, string body, string[] parameters)
        {
            Key = key;
            Body = body;
            Parameters = parameters;
        }

        public string Key { get; }

        public string Body { get; }

        public string[] Parameters { get; }
    }

    /// <summary>The bytes of one package, read from the start.</summary>
    public interface IBufferStream
    {
        long Length { get; }

        int Read(byte[] buffer, int offset, int count);

        string ReadString(int length, Encoding encoding);
    }

    /// <summary>Cuts a byte stream into packages.</summary>
    public interface IReceiveFilter<TPackageInfo> where TPackageInfo : IPackageInfo
    {
        /// <summary>Takes the bytes just received and returns the packages they complete.</summary>
        IList<TPackageInfo> Filter(byte[] data, int offset, int length);
    }

    /// <summary>Packages of a fixed number of bytes.</summary>
    public abstract class FixedSizeReceiveFilter<TPackageInfo> : IReceiveFilter<TPackageInfo> where TPackageInfo : IPackageInfo
    {
        private readonly int size;
        private readonly List<byte> pending = new List<byte>();

        protected FixedSizeReceiveFilter(int size)
        {
            this.size = size;
        }

        public abstract TPackageInfo ResolvePackage(IBufferStream bufferStream);

        /// <summary>
        /// Every package the new bytes complete comes back in one list, whereas ProtoBase 1.7's
        /// Filter takes a BufferList and yields one package per call, giving the leftover count
        /// through an out argument.
        /// </summary>
        public IList<TPackageInfo> Filter(byte[] data, int offset, int length)
        {
            pending.AddRange(new ArraySegment<byte>(data, offset, length));
            var packages = new List<TPackageInfo>();
            while (pending.Count >= size)
            {
                packages.Add(ResolvePackage(new BufferStream(pending.GetRange(0, size).ToArray())));
                pending.RemoveRange(0, size);
            }
            return packages;
        }
    }

    /// <summary>Packages that end with a terminator; the package handed on holds the terminator too.</summary>
    public abstract class TerminatorReceiveFilter<TPackageInfo> : IReceiveFilter<TPackageInfo> where TPackageInfo : IPackageInfo
    {
        private readonly byte[] terminator;
        private readonly List<byte> pending = new List<byte>();

        protected TerminatorReceiveFilter(byte[] terminator)
        {
            this.terminator = terminator;
        }

        public abstract TPackageInfo ResolvePackage(IBufferStream bufferStream);

        public IList<TPackageInfo> Filter(byte[] data, int offset, int length)
        {
            pending.AddRange(new ArraySegment<byte>(data, offset, length));
            var packages = new List<TPackageInfo>();
            int end;
            while ((end = IndexOfTerminator()) >= 0)
            {
                int size = end + terminator.Length;
                packages.Add(ResolvePackage(new BufferStream(pending.GetRange(0, size).ToArray())));
                pending.RemoveRange(0, size);
            }
            return packages;
        }

        private int IndexOfTerminator()
        {
            for (int start = 0; start + terminator.Length <= pending.Count; start++)
            {
                int matched = 0;
                while (matched < terminator.Length && pending[start + matched] == terminator[matched])
                {
                    matched++;
                }
                if (matched == terminator.Length)
                {
                    return start;
                }
            }
            return -1;
        }
    }

    internal class BufferStream : IBufferStream
    {
        private readonly byte[] data;
        private int position;

        public BufferStream(byte[] data)
        {
            this.data = data;
        }

        public long Length => data.Length;

        public int Read(byte[] buffer, int offset, int count)
        {
            int read = Math.Min(count, data.Length - position);
            Array.Copy(data, position, buffer, offset, read);
            position += read;
            return read;
        }

        public string ReadString(int length, Encoding encoding)
        {
            string text = encoding.GetString(data, position, length);
            position += length;
            return text;
        }
    }
}
