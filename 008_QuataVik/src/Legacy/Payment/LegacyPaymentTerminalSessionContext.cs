/*
 * Wires a session run: shared run state, the transport that drives the receive loop, and host
 * callbacks for the initial send, each packet, receive timeouts and closing.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalSessionContext
{
    internal required LegacyPaymentRunContext RunContext { get; init; }
    internal required LegacyPaymentTerminalTransportOrchestrator TransportOrchestrator { get; init; }
    internal required Func<Task<bool>> TrySendInitialPacketAsync { get; init; }
    internal required Func<string, int, Task<bool>> HandleReceivedPacketAsync { get; init; }
    internal required Func<Task> HandleReceiveTimeoutAsync { get; init; }
    internal required Action CloseSocket { get; init; }
}
