/*
 * Holds one agent connection: protocol version, session id and endpoint ports are fixed at
 * construction, while username, state and the request and ping times can change afterwards.
 * Equality and hashing use only the three fixed values. Because of this, updating the mutable
 * properties never changes an instance's hash, so it can stay in hash-based collections.
 */
using System;
using MasterHost.Abstractions.Endpoint;
using MasterHost.Abstractions.Enums;

namespace MasterHost.Abstractions.Agent;

public class AgentEndpoint : IEquatable<AgentEndpoint>
{
    public AgentEndpoint(int protocolVersion, int sessionId, EndpointInfo endpoint, EndpointState state = EndpointState.NotInitialized)
    {
        ProtocolVersion = protocolVersion;
        SessionId = sessionId;
        Endpoint = endpoint;
        State = state;
        // Records local wall-clock time rather than UTC; the nullable request and ping times start
        // out null.
        TerminalModeConnectionTime = DateTime.Now;
    }

    public string Username { get; set; }
    public int ProtocolVersion { get; }
    public int SessionId { get; }
    public DateTime TerminalModeConnectionTime { get; }
    public DateTime? LastClientRequestTime { get; set; }
    public DateTime? LastPingTime { get; set; }
    public EndpointInfo Endpoint { get; }
    public EndpointState State { get; set; }

    public bool Equals(AgentEndpoint other)
    {
        if (other == null)
        {
            return false;
        }
        
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Username, State and timestamps are ignored here; the two-argument static object.Equals
        // tolerates a null Endpoint on either side before comparing port values.
        return ProtocolVersion == other.ProtocolVersion && SessionId == other.SessionId && Equals(Endpoint, other.Endpoint);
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
        
        // Requiring the exact same runtime type means a derived instance never equals a base one,
        // which keeps equality symmetric.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((AgentEndpoint) obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(ProtocolVersion, SessionId, Endpoint);
    }
}
