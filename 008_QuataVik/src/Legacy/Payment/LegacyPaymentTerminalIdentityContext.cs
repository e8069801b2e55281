/*
 * Carries the terminal identity state and callbacks used on the first response. The three state
 * properties are settable so the coordinator can write back the first-response flag, the terminal
 * id and the rebuilt confirm packet for its caller to read.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalIdentityContext
{
    internal required bool IsFirstResponse { get; set; }
    internal required byte[] ConfirmPacket { get; set; }
    internal required string TerminalId { get; set; }
    internal required Action WriteDeviceIdLog { get; init; }
    internal required Action<string> WriteTerminalIdSuccess { get; init; }
    internal required Action HandleTerminalIdError { get; init; }
    internal required Action HandleConfirmPacketError { get; init; }
    internal required Action<byte[]> LogConfirmPacket { get; init; }
    internal required Func<string, (bool Success, string TerminalId)> ParseTerminalId { get; init; }
    internal required Func<byte[], string, bool> TrySetPacketTerminalId { get; init; }
    internal required ActionRef<byte[]> UpdatePacket { get; init; }

    /// <summary>
    /// Adapts the tuple-returning parser to the Try pattern. The out value is whatever the parser
    /// returned, so it is set even when success is false and must not be used then.
    /// </summary>
    internal bool TryGetTerminalId(string packetDataText, out string terminalId)
    {
        var (success, resolvedTerminalId) = ParseTerminalId(packetDataText);
        terminalId = resolvedTerminalId;
        return success;
    }
}
