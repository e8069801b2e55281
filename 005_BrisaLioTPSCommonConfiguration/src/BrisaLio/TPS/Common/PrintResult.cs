namespace BrisaLio.TPS.Common
{
    /// <summary>
    /// Values are listed so that NotConnected comes first and has the value zero.
    /// </summary>
    public enum PrintResult
    {
        NotConnected,
        Success,
        Failure,
        TimeOut,
        Exception,
        Bussy,
        Unknown,
        // The same results under the names their callers use.
        Timeout = TimeOut,
        TimedOut = TimeOut,
        Offline = NotConnected,
        Ok = Success,
        Error = Failure
    }
}
