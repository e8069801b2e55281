namespace ZenbeTra.Services.Analytics;

/// <summary>What DeviceService reports on the video watched through the relay (VPN) and P2P.</summary>
public class VideoUsageTelemetry
{
    public string UserId { get; set; }
    public int RelaySessions { get; set; }
    public double RelayMinutes { get; set; }
    public int P2PSessions { get; set; }
    public double P2PMinutes { get; set; }
}

/// <summary>
/// Times the video sessions of channels by connection kind (relay or P2P) for the usage report:
/// a session runs from the first picture to the stream's end; the report holds the closed ones.
/// </summary>
public class VideoSessionTracker
{
    private sealed class Session
    {
        public bool Relay;
        public DateTime Start;
        public DateTime? End;
    }

    private readonly string _userId;
    private readonly Dictionary<string, Session> _open = new();
    private readonly List<Session> _closed = new();
    private VideoUsageTelemetry _totals = new();
    private int _sending;

    public VideoSessionTracker(string userId) => _userId = userId;

    /// <summary>A report is at most one hour of sessions; longer ones are cut at the hour.</summary>
    public TimeSpan MaxSessionLength { get; set; } = TimeSpan.FromHours(1);

    /// <summary>True (and taken) when no other report is being sent; ReleaseSending frees it.</summary>
    public bool CanSend => Interlocked.CompareExchange(ref _sending, 1, 0) == 0;

    public bool HasClosedSession { get { lock (_open) return _closed.Count > 0; } }

    public void StartSession(string channelId, bool bounceConnection)
    {
        lock (_open)
            if (!_open.ContainsKey(channelId))
                _open[channelId] = new Session { Relay = bounceConnection, Start = DateTime.UtcNow };
    }

    public void EndSession(string channelId)
    {
        lock (_open)
            if (_open.Remove(channelId, out var session))
            {
                session.End = DateTime.UtcNow;
                _closed.Add(session);
            }
    }

    public void RemoveSession(string channelId)
    {
        lock (_open) _open.Remove(channelId);
    }

    public void EndAllSessions()
    {
        lock (_open)
            foreach (var id in _open.Keys.ToList()) EndSession(id);
    }

    /// <summary>Sessions open longer than MaxSessionLength are closed there and go on as new ones.</summary>
    public void CloseExpiredSessions()
    {
        var now = DateTime.UtcNow;
        lock (_open)
            foreach (var (id, session) in _open.ToList())
                if (now - session.Start >= MaxSessionLength)
                {
                    session.End = now;
                    _closed.Add(session);
                    _open[id] = new Session { Relay = session.Relay, Start = now };
                }
    }

    public void UpdateP2PSessions()
    {
        lock (_open)
        {
            var p2p = _closed.Where(s => !s.Relay).ToList();
            _totals.P2PSessions = p2p.Count;
            _totals.P2PMinutes = p2p.Sum(s => (s.End.Value - s.Start).TotalMinutes);
        }
    }

    public void CalculateTotalCompletedSessions()
    {
        lock (_open)
        {
            var relay = _closed.Where(s => s.Relay).ToList();
            _totals.RelaySessions = relay.Count;
            _totals.RelayMinutes = relay.Sum(s => (s.End.Value - s.Start).TotalMinutes);
        }
    }

    /// <summary>The report of the closed sessions, or null when there is none.</summary>
    public VideoUsageTelemetry SendMetricsAsync()
    {
        lock (_open)
        {
            if (_closed.Count == 0) return null;
            _totals.UserId = _userId;
            return _totals;
        }
    }

    public void ResetMetrics()
    {
        lock (_open)
        {
            _closed.Clear();
            _totals = new VideoUsageTelemetry();
        }
    }

    public void ReleaseSending() => Interlocked.Exchange(ref _sending, 0);
}
