/*
 * Sends the initial packet, runs the receive loop until the run flag is cleared, closes the
 * socket, and reports whether any packet signalled completion.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalSessionCoordinator
{
    internal async Task<bool> RunAsync(LegacyPaymentTerminalSessionContext context)
    {
        // A failed initial send clears PaymentProcess, so the loop body never runs; the socket is
        // still closed and false is returned.
        if (!await context.TrySendInitialPacketAsync())
        {
            context.RunContext.PaymentProcess = false;
        }

        // Latched: once any packet handler returns true it stays true, even if later packets
        // return false.
        var processComplete = false;
        await context.TransportOrchestrator.RunPacketLoopAsync(
            context.RunContext,
            async (packetDataText, packetIndex) =>
            {
                if (await context.HandleReceivedPacketAsync(packetDataText, packetIndex))
                {
                    processComplete = true;
                }
            },
            context.HandleReceiveTimeoutAsync);

        context.CloseSocket();
        return processComplete;
    }
}
