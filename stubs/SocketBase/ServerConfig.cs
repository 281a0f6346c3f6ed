// Stand-in for SuperSocket 1.6 (SuperSocket.SocketBase.Config), which no registry here serves.
namespace SuperSocket.SocketBase.Config
{
    /// <summary>
    /// Settings of an AppServer. AppServer acts on Ip, Port, MaxConnectionNumber, MaxRequestLength and
    /// SendBufferSize (0 means no limit / the system's value); the others are kept as given.
    /// </summary>
    public class ServerConfig
    {
        public string Name { get; set; }
        public string ServerTypeName { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public int MaxConnectionNumber { get; set; }
        public int MaxRequestLength { get; set; }
        public int SendBufferSize { get; set; }
        public bool ClearIdleSession { get; set; }
        public int ClearIdleSessionInterval { get; set; }
        public int IdleSessionTimeOut { get; set; }
        public int KeepAliveTime { get; set; }
        public int KeepAliveInterval { get; set; }
        public bool DisableSessionSnapshot { get; set; }
    }
}
