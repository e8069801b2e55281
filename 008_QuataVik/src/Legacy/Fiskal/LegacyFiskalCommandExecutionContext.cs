using System.Collections.Generic;

namespace QuataVik.Legacy.Fiskal
{
    /// <summary>
    /// Callbacks that bind the execution coordinator to the socket and response state of the
    /// current run.
    /// </summary>
    internal sealed class LegacyFiskalCommandExecutionContext
    {
        internal required System.Action<string, bool, bool, int> SendCommand { get; init; }
        internal required System.Func<bool, bool, byte[]> GetResponseData { get; init; }
        internal required System.Func<string> GetResponseText { get; init; }
        internal required Dictionary<decimal, int> VatRatesMap { get; init; }
    }
}
