/*
 * Describes one endpoint as three fixed port numbers for HTTP, HTTPS and WebSocket. Equality
 * compares these values, so AgentEndpoint can compare endpoints by content.
 */
using System;

namespace MasterHost.Abstractions.Endpoint;

public class EndpointInfo : IEquatable<EndpointInfo>
{
    public EndpointInfo(int httpPort, int httpsPort, int webSocketPort)
    {
        HttpPort = httpPort;
        HttpsPort = httpsPort;
        WebSocketPort = webSocketPort;
    }

    public int HttpsPort { get; }
    public int HttpPort { get; }
    public int WebSocketPort { get; }

    /// <summary>
    /// Returns true if the port matches any of the three; with ports 80, 443 and 8080,
    /// ContainsPort(443) is true and ContainsPort(81) is false.
    /// </summary>
    public bool ContainsPort(int port)
    {
        return HttpsPort == port || HttpPort == port || WebSocketPort == port;
    }

    public bool Equals(EndpointInfo other)
    {
        if (other == null)
        {
            return false;
        }
        
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Each port is compared by its role, so swapping the HTTP and HTTPS values gives an
        // unequal instance.
        return HttpsPort == other.HttpsPort && HttpPort == other.HttpPort && WebSocketPort == other.WebSocketPort;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((EndpointInfo) obj);
    }

    public override int GetHashCode()
    {
        // Hashes the same three fields Equals compares, so equal instances always get equal
        // hashes.
        return HashCode.Combine(HttpsPort, HttpPort, WebSocketPort);
    }

    public override string ToString()
    {
        return $"[HttpPort: {HttpPort}, HttpsPort: {HttpsPort}, WsPort: {WebSocketPort}]";
    }
}
