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
        TimeOut
    }
}
