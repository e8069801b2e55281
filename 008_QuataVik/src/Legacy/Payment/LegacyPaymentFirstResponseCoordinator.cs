/*
 * Bridges first-response handling in a payment flow to the terminal identity coordinator.
 * TryHandle copies the caller's state and callbacks into a new identity context and wraps the
 * success and error callbacks so each also writes a log line. It then runs the identity
 * coordinator and copies the three mutable values back, so the caller sees whatever the identity
 * step changed.
 */
using System;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentFirstResponseCoordinator
{
    private readonly LegacyPaymentTerminalIdentityCoordinator _identityCoordinator;
    private readonly FastLog _logger;

    internal LegacyPaymentFirstResponseCoordinator(LegacyPaymentTerminalIdentityCoordinator identityCoordinator, FastLog logger)
    {
        _identityCoordinator = identityCoordinator;
        _logger = logger;
    }

    internal bool TryHandle(
        string packetDataText,
        LegacyPaymentFirstResponseContext context)
    {
        // The identity coordinator works on this separate object, so any state it changes lands
        // here rather than on the caller's context.
        var identityContext = new LegacyPaymentTerminalIdentityContext
        {
            IsFirstResponse = context.IsFirstResponse,
            ConfirmPacket = context.ConfirmPacket,
            TerminalId = context.TerminalId,
            WriteDeviceIdLog = context.WriteDeviceIdLog,
            WriteTerminalIdSuccess = terminalId =>
            {
                _logger.Info("[TERMID] \"{0}\"", terminalId);
                context.WriteLogItemStatusSuccess();
            },
            HandleTerminalIdError = () =>
            {
                _logger.Error("[TERMID][ERR] Could not extract TerminalId.");
                // Each error path stops processing and then marks the log item as failed; the
                // success path only logs the id and marks the log item as succeeded.
                context.StopProcessing();
                context.WriteLogItemStatusError();
            },
            HandleConfirmPacketError = () =>
            {
                _logger.Error("[ACK][ERR] Could not set terminal id in confirm packet.");
                context.StopProcessing();
                context.WriteLogItemStatusError();
            },
            LogConfirmPacket = packet => _logger.Info("[ACK] ConfirmPacket HEX={0}", context.Hex(packet)),
            ParseTerminalId = context.ParseTerminalId,
            TrySetPacketTerminalId = context.TrySetPacketTerminalId,
            UpdatePacket = context.UpdatePacket
        };

        var handled = _identityCoordinator.TryHandle(packetDataText, identityContext);

        // Without this copy-back, a confirm packet, terminal id or first-response flag updated by
        // the identity step would be lost to the caller.
        context.IsFirstResponse = identityContext.IsFirstResponse;
        context.ConfirmPacket = identityContext.ConfirmPacket;
        context.TerminalId = identityContext.TerminalId;

        return handled;
    }
}

/// <summary>
/// State and callbacks for one first-response check; TryHandle reads the three settable values in
/// and writes them back, and passes the delegates through or wraps them.
/// </summary>
internal sealed class LegacyPaymentFirstResponseContext
{
    internal required bool IsFirstResponse { get; set; }

    internal required byte[] ConfirmPacket { get; set; }

    internal required string TerminalId { get; set; }

    internal required Action WriteDeviceIdLog { get; init; }

    internal required Action WriteLogItemStatusSuccess { get; init; }

    internal required Action WriteLogItemStatusError { get; init; }

    internal required Action StopProcessing { get; init; }

    internal required Func<byte[], string> Hex { get; init; }

    internal required Func<string, (bool Success, string TerminalId)> ParseTerminalId { get; init; }

    internal required Func<byte[], string, bool> TrySetPacketTerminalId { get; init; }

    internal required ActionRef<byte[]> UpdatePacket { get; init; }
}
