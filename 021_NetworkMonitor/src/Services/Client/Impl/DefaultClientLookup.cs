using NetworkMonitor.Services.Client.Interfaces;
using System.Diagnostics;
using System.Linq;
using System.Net;


namespace NetworkMonitor.Services.Client.Impl
{
    public class DefaultClientLookup : IClientLookup
    {
        /// <summary>
        /// 根据给定的网络端点，查询该端点对应的 Win 用户的 Session Id （超脱于用户名的概念）
        /// </summary>
        /// <param name="endPoint">用户连接的网络地址</param>
        /// <returns>Win 系统内部的 Session Id</returns>
        public int? LookupRemoteSession(IPEndPoint endPoint)
        {
            var tcp = TcpMonitor.Find(endPoint);
            // Returns null when no single established loopback connection matches the endpoint.
            if (tcp is null) return default;

            //根据 pid，查询指定的进程
            var process = Process.GetProcesses().FirstOrDefault(x => x.Id == tcp.Pid);

            return process?.SessionId;
        }
    }
}
