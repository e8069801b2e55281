/*
 * Holds the mutable state of one run: the socket, a connection flag, the last command, warnings,
 * response data, sent and received byte buffers, a VAT-rate map and a one-shot finalize flag.
 */
using System.Net.Sockets;
using System.Threading;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalRunContext : IDisposable
{
    private int _finalized;

    public Socket Socket { get; set; }
    public bool IsConnected { get; set; }
    public byte[] LastCommand { get; set; }
    public Dictionary<string, string> Warning { get; set; }
    public string LastSocketError { get; set; } = string.Empty;
    public FiskalResponse ResponseData { get; } = new FiskalResponse();
    public List<byte> SentBuffer { get; } = new List<byte>();
    public List<byte> ReceivedBuffer { get; } = new List<byte>();
    public Dictionary<decimal, int> VatRatesMap { get; } = new Dictionary<decimal, int>();
    public bool IsFinalized => Volatile.Read(ref _finalized) == 1;

    /// <summary>
    /// The atomic compare-exchange turns 0 into 1, so only the first caller, even under
    /// concurrency, gets true; every later call gets false.
    /// </summary>
    public bool TryFinalize()
    {
        return Interlocked.CompareExchange(ref _finalized, 1, 0) == 0;
    }

    public void Dispose()
    {
        // Exceptions from disposing the socket are swallowed.
        try
        {
            Socket?.Dispose();
        }
        catch
        {
        }
    }
}
