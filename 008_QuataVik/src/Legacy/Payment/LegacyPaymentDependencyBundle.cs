/*
 * Holds the full set of coordinators, runners and handlers that the legacy payment terminal code
 * works with. Every member is required and init-only, so an instance is complete from the moment
 * it is built and cannot be rewired later. LegacyPaymentDependencyFactory.Create fills it from
 * resolved defaults and overrides.
 */
using QuataVik.Legacy.Transport;

#nullable enable
namespace QuataVik.Legacy.Payment;

/// <summary>
/// Some property names differ from their types: RequestUpdateCoordinator,
/// ConnectionFailureCoordinator and SubnetScanExecutionCoordinator hold a runner, a handler and a
/// runner respectively.
/// </summary>
internal sealed class LegacyPaymentDependencyBundle
{
    /// <summary>
    /// Fully qualified because its namespace is not imported in this file.
    /// </summary>
    internal required QuataVik.Services.Legacy.Protocol.LegacyPaymentProtocolService PaymentProtocolService { get; init; }
    internal required LegacyPaymentTerminalTransportOrchestrator TransportOrchestrator { get; init; }
    internal required LegacyPaymentTerminalSessionCoordinator SessionCoordinator { get; init; }
    /// <summary>
    /// The factory fills this from LegacyPaymentResolvedDependencies.RequestUpdateRunner.
    /// </summary>
    internal required LegacyTerminalRequestUpdateRunner RequestUpdateCoordinator { get; init; }
    internal required LegacyPaymentPacketStateReducer PacketStateReducer { get; init; }
    /// <summary>
    /// The factory fills this from LegacyPaymentResolvedDependencies.ConnectionFailureHandler.
    /// </summary>
    internal required LegacyTerminalConnectionFailureHandler ConnectionFailureCoordinator { get; init; }
    internal required LegacyPaymentTerminalIdentityCoordinator TerminalIdentityCoordinator { get; init; }
    internal required LegacyPaymentFirstResponseCoordinator FirstResponseCoordinator { get; init; }
    internal required LegacyPaymentPacketLoopCoordinator PacketLoopCoordinator { get; init; }
    internal required LegacyTerminalSubnetScanCoordinator SubnetScanCoordinator { get; init; }
    internal required LegacyPaymentPacketBuildCoordinator PacketBuildCoordinator { get; init; }
    internal required LegacyPaymentConfirmPolicyCoordinator ConfirmPolicyCoordinator { get; init; }
    internal required LegacyPaymentPacketClassificationCoordinator PacketClassificationCoordinator { get; init; }
    internal required LegacyPaymentMessageDataCoordinator MessageDataCoordinator { get; init; }
    internal required LegacyPaymentPacketParseCoordinator PacketParseCoordinator { get; init; }
    internal required LegacyPaymentPacketFrameCoordinator PacketFrameCoordinator { get; init; }
    internal required LegacyPaymentPacketAssemblyCoordinator PacketAssemblyCoordinator { get; init; }
    internal required LegacyPaymentTerminalSessionPreparationCoordinator SessionPreparationCoordinator { get; init; }
    internal required LegacyPaymentInitialPacketCoordinator InitialPacketCoordinator { get; init; }
    internal required LegacyPaymentPacketProcessingCoordinator PacketProcessingCoordinator { get; init; }
    internal required LegacyTerminalConnectionAndScanCoordinator ConnectionAndScanCoordinator { get; init; }
    internal required LegacyTerminalSessionRuntimeCoordinator TerminalSessionRuntimeCoordinator { get; init; }
    /// <summary>
    /// The factory fills this from LegacyPaymentResolvedDependencies.SubnetScanRunner, so it is the
    /// override when one is given.
    /// </summary>
    internal required LegacyTerminalSubnetScanRunner SubnetScanExecutionCoordinator { get; init; }
}
