/*
 * Mutable per-run state for a terminal session, shared by the packet loop and its callbacks.
 * Dispose releases the socket and swallows any exception from doing so.
 */
using System.Net.Sockets;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentRunContext : IDisposable
{
    public Socket? Socket { get; set; }
    public bool PaymentProcess { get; set; }
    public string TerminalId { get; set; } = string.Empty;
    /// <summary>
    /// Starts true, so the first packet of a run goes through terminal-id handling.
    /// </summary>
    public bool FirstResponse { get; set; } = true;
    public byte[]? ConfirmPacket { get; set; }
    public string LastSocketError { get; set; } = string.Empty;
    public ResponseData ResponseData { get; } = new();

    public void Dispose()
    {
        try
        {
            Socket?.Dispose();
        }
        catch
        {
        }
    }
}
