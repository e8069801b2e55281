using System.Net;

namespace NetworkMonitor.Services.Client.Interfaces
{
    /// <summary>
    /// RDP 客户端会话查询服务
    /// </summary>
    public interface IClientLookup
    {
        /// <summary>
        /// 查询指定端口的 Win 用户连接的 Session 会话
        /// </summary>
        /// <param name="endPoint">用户连接的网络地址</param>
        /// <returns>是否获取到该端点的 Windows 用户连接的 Session 对象,查不到则返回null</returns>
        int? LookupRemoteSession(IPEndPoint endPoint);
    }
}
