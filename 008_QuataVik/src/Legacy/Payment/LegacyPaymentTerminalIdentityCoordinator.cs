/*
 * Handles the first terminal response only. It reads the terminal id, writes it into the confirm
 * packet, and lets the host rebuild that packet.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalIdentityCoordinator
{
    internal bool TryHandle(string packetDataText, LegacyPaymentTerminalIdentityContext context)
    {
        // After the first call, later packets pass straight through as success.
        if (!context.IsFirstResponse)
        {
            return true;
        }

        // Cleared before any check, so a failed first response is not retried on the next packet.
        context.IsFirstResponse = false;
        context.WriteDeviceIdLog();

        if (!context.TryGetTerminalId(packetDataText, out var terminalId))
        {
            context.HandleTerminalIdError();
            return false;
        }

        context.TerminalId = terminalId;
        context.WriteTerminalIdSuccess(terminalId);

        // A null confirm packet is treated as empty before the id is written into it.
        var confirmPacket = context.ConfirmPacket ?? [];
        if (!context.TrySetPacketTerminalId(confirmPacket, terminalId))
        {
            context.HandleConfirmPacketError();
            return false;
        }

        // UpdatePacket may replace the array through ref, so the stored and logged packet is the
        // rebuilt one.
        context.UpdatePacket(ref confirmPacket);
        context.ConfirmPacket = confirmPacket;
        context.LogConfirmPacket(confirmPacket);
        return true;
    }
}
