/*
 * Builds the legacy payment dependency bundle, letting callers replace most pieces. Create calls
 * Resolve, which for each dependency takes the matching override or constructs a default, then
 * copies the results into the bundle. Transport pieces come from
 * LegacyTerminalTransportDefaultsFactory, which receives the connection-and-scan and subnet-scan
 * overrides. Resolve builds dependents after the dependencies they are wired with. The
 * first-response coordinator gets the resolved terminal identity coordinator, and the default
 * packet processing coordinator gets the resolved packet loop, state reducer and request update
 * runner. As a result, an override of those pieces reaches the objects built from them.
 */
using System;
using QuataVik.Services.Legacy.Protocol;
using QuataVik.Services.Logging;
using QuataVik.Legacy.Transport;

#nullable enable
namespace QuataVik.Legacy.Payment;

internal static class LegacyPaymentDependencyFactory
{
    /// <summary>
    /// The CRC function and logger are passed into the defaults built here; overrides may be null,
    /// in which case every piece is a default.
    /// </summary>
    internal static LegacyPaymentDependencyBundle Create(
        Func<byte[], ushort> calculateCrc16Ccitt,
        FastLog logger,
        LegacyPaymentOverrides? overrides = null)
    {
        LegacyPaymentResolvedDependencies resolved = Resolve(calculateCrc16Ccitt, logger, overrides);

        // PaymentProtocolService has no override and is a new instance on every call. The other
        // properties copy the resolved values, with some names changed between the two types.
        return new LegacyPaymentDependencyBundle
        {
            PaymentProtocolService = new LegacyPaymentProtocolService(),
            TransportOrchestrator = resolved.TransportOrchestrator,
            SessionCoordinator = resolved.SessionCoordinator,
            RequestUpdateCoordinator = resolved.RequestUpdateRunner,
            PacketStateReducer = resolved.PacketStateReducer,
            ConnectionFailureCoordinator = resolved.ConnectionFailureHandler,
            TerminalIdentityCoordinator = resolved.TerminalIdentityCoordinator,
            FirstResponseCoordinator = resolved.FirstResponseCoordinator,
            PacketLoopCoordinator = resolved.PacketLoopCoordinator,
            SubnetScanCoordinator = resolved.SubnetScanCoordinator,
            PacketBuildCoordinator = resolved.PacketBuildCoordinator,
            ConfirmPolicyCoordinator = resolved.ConfirmPolicyCoordinator,
            PacketClassificationCoordinator = resolved.PacketClassificationCoordinator,
            MessageDataCoordinator = resolved.MessageDataCoordinator,
            PacketParseCoordinator = resolved.PacketParseCoordinator,
            PacketFrameCoordinator = resolved.PacketFrameCoordinator,
            PacketAssemblyCoordinator = resolved.PacketAssemblyCoordinator,
            SessionPreparationCoordinator = resolved.SessionPreparationCoordinator,
            InitialPacketCoordinator = resolved.InitialPacketCoordinator,
            PacketProcessingCoordinator = resolved.PacketProcessingCoordinator,
            ConnectionAndScanCoordinator = resolved.ConnectionAndScanCoordinator,
            TerminalSessionRuntimeCoordinator = resolved.TerminalSessionRuntimeCoordinator,
            SubnetScanExecutionCoordinator = resolved.SubnetScanRunner
        };
    }

    /// <summary>
    /// Each local is resolved before any later local that uses it, so reordering these lines would
    /// fail to compile or would wire dependents to different instances.
    /// </summary>
    private static LegacyPaymentResolvedDependencies Resolve(
        Func<byte[], ushort> calculateCrc16Ccitt,
        FastLog logger,
        LegacyPaymentOverrides? overrides)
    {
        // Resolved first because the orchestrator, subnet scan coordinator, connection-and-scan
        // coordinator, session runtime coordinator and default subnet scan runner all come from
        // these defaults.
        var transportDefaults = ResolveTransportDefaults(overrides);
        var transportOrchestrator = ResolveTransportOrchestrator(overrides, transportDefaults, logger);
        // For each line of this form, a non-null override is used as is and a null one yields a
        // fresh default.
        var sessionCoordinator = overrides?.SessionCoordinator ?? new LegacyPaymentTerminalSessionCoordinator();
        var requestUpdateRunner = overrides?.RequestUpdateRunner ?? new LegacyTerminalRequestUpdateRunner();
        var packetStateReducer = overrides?.PacketStateReducer ?? new LegacyPaymentPacketStateReducer();
        var connectionFailureHandler = overrides?.ConnectionFailureHandler ?? new LegacyTerminalConnectionFailureHandler();
        var terminalIdentityCoordinator = overrides?.TerminalIdentityCoordinator ?? new LegacyPaymentTerminalIdentityCoordinator();
        // There is no override for this coordinator. It always receives the resolved identity
        // coordinator, so it shares that instance with the bundle's TerminalIdentityCoordinator.
        var firstResponseCoordinator = new LegacyPaymentFirstResponseCoordinator(terminalIdentityCoordinator, logger);
        var packetLoopCoordinator = overrides?.PacketLoopCoordinator ?? new LegacyPaymentPacketLoopCoordinator(logger);
        // There is no "??" here: the SubnetScanCoordinator override only reaches this value
        // through ResolveTransportDefaults.
        var subnetScanCoordinator = transportDefaults.SubnetScanCoordinator;
        // The CRC function is handed only to the default packet build coordinator; an overridden
        // build coordinator does not receive it here.
        var packetBuildCoordinator = overrides?.PacketBuildCoordinator ?? new LegacyPaymentPacketBuildCoordinator(calculateCrc16Ccitt, logger);
        var confirmPolicyCoordinator = overrides?.ConfirmPolicyCoordinator ?? new LegacyPaymentConfirmPolicyCoordinator(logger);
        var packetClassificationCoordinator = overrides?.PacketClassificationCoordinator ?? new LegacyPaymentPacketClassificationCoordinator(logger);
        var messageDataCoordinator = overrides?.MessageDataCoordinator ?? new LegacyPaymentMessageDataCoordinator(logger);
        var packetParseCoordinator = overrides?.PacketParseCoordinator ?? new LegacyPaymentPacketParseCoordinator(logger);
        var packetFrameCoordinator = overrides?.PacketFrameCoordinator ?? new LegacyPaymentPacketFrameCoordinator(logger);
        // Always newly constructed, because the overrides have no property for it.
        var packetAssemblyCoordinator = new LegacyPaymentPacketAssemblyCoordinator(logger);
        var sessionPreparationCoordinator = overrides?.SessionPreparationCoordinator ?? new LegacyPaymentTerminalSessionPreparationCoordinator(logger);
        var initialPacketCoordinator = overrides?.InitialPacketCoordinator ?? new LegacyPaymentInitialPacketCoordinator(logger);
        // The default is wired to the resolved loop, reducer and runner. If
        // PacketProcessingCoordinator is overridden, this code wires none of those into it.
        var packetProcessingCoordinator = overrides?.PacketProcessingCoordinator ??
            new LegacyPaymentPacketProcessingCoordinator(
                packetLoopCoordinator,
                packetStateReducer,
                requestUpdateRunner,
                logger);
        // As with the subnet scan coordinator, the ConnectionAndScanCoordinator override arrives
        // only through the transport defaults.
        var connectionAndScanCoordinator = transportDefaults.ConnectionAndScanCoordinator;
        // There is no override for the session runtime coordinator; it is always the transport
        // default.
        var terminalSessionRuntimeCoordinator = transportDefaults.SessionRuntimeCoordinator;
        // Unlike the other transport pieces, the runner override is applied directly over the
        // transport default.
        var subnetScanRunner = overrides?.SubnetScanRunner ?? transportDefaults.SubnetScanRunner;

        return new LegacyPaymentResolvedDependencies
        {
            TransportOrchestrator = transportOrchestrator,
            SessionCoordinator = sessionCoordinator,
            RequestUpdateRunner = requestUpdateRunner,
            PacketStateReducer = packetStateReducer,
            ConnectionFailureHandler = connectionFailureHandler,
            TerminalIdentityCoordinator = terminalIdentityCoordinator,
            FirstResponseCoordinator = firstResponseCoordinator,
            PacketLoopCoordinator = packetLoopCoordinator,
            SubnetScanCoordinator = subnetScanCoordinator,
            PacketBuildCoordinator = packetBuildCoordinator,
            ConfirmPolicyCoordinator = confirmPolicyCoordinator,
            PacketClassificationCoordinator = packetClassificationCoordinator,
            MessageDataCoordinator = messageDataCoordinator,
            PacketParseCoordinator = packetParseCoordinator,
            PacketFrameCoordinator = packetFrameCoordinator,
            PacketAssemblyCoordinator = packetAssemblyCoordinator,
            SessionPreparationCoordinator = sessionPreparationCoordinator,
            InitialPacketCoordinator = initialPacketCoordinator,
            PacketProcessingCoordinator = packetProcessingCoordinator,
            ConnectionAndScanCoordinator = connectionAndScanCoordinator,
            TerminalSessionRuntimeCoordinator = terminalSessionRuntimeCoordinator,
            SubnetScanRunner = subnetScanRunner
        };
    }

    /// <summary>
    /// Passes null for both arguments when no overrides object is given.
    /// </summary>
    private static LegacyTerminalTransportDefaults ResolveTransportDefaults(
        LegacyPaymentOverrides? overrides) =>
        LegacyTerminalTransportDefaultsFactory.Create(
            overrides?.ConnectionAndScanCoordinator,
            overrides?.SubnetScanCoordinator);

    /// <summary>
    /// The default orchestrator is built on the socket adapter and runner from the same transport
    /// defaults, so it shares them with the other transport pieces.
    /// </summary>
    private static LegacyPaymentTerminalTransportOrchestrator ResolveTransportOrchestrator(
        LegacyPaymentOverrides? overrides,
        LegacyTerminalTransportDefaults transportDefaults,
        FastLog logger) =>
        overrides?.TransportOrchestrator ?? new LegacyPaymentTerminalTransportOrchestrator(
            transportDefaults.SocketTransportAdapter,
            transportDefaults.SocketTransportRunner,
            logger);
}

/// <summary>
/// Intermediate result of Resolve. It has the same members as the bundle except
/// PaymentProtocolService, and uses the runner and handler names that the bundle renames.
/// </summary>
internal sealed class LegacyPaymentResolvedDependencies
{
    internal required LegacyPaymentTerminalTransportOrchestrator TransportOrchestrator { get; init; }
    internal required LegacyPaymentTerminalSessionCoordinator SessionCoordinator { get; init; }
    internal required LegacyTerminalRequestUpdateRunner RequestUpdateRunner { get; init; }
    internal required LegacyPaymentPacketStateReducer PacketStateReducer { get; init; }
    internal required LegacyTerminalConnectionFailureHandler ConnectionFailureHandler { get; init; }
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
    internal required LegacyTerminalSubnetScanRunner SubnetScanRunner { get; init; }
}

/// <summary>
/// Every property is optional, and a null property means the default is used.
/// FirstResponseCoordinator, PacketAssemblyCoordinator, TerminalSessionRuntimeCoordinator and
/// PaymentProtocolService cannot be overridden.
/// </summary>
internal sealed class LegacyPaymentOverrides
{
    /// <summary>
    /// When set, the transport defaults' socket adapter and runner are not wired into the
    /// orchestrator here.
    /// </summary>
    internal LegacyPaymentTerminalTransportOrchestrator? TransportOrchestrator { get; init; }
    internal LegacyPaymentTerminalSessionCoordinator? SessionCoordinator { get; init; }
    internal LegacyTerminalRequestUpdateRunner? RequestUpdateRunner { get; init; }
    internal LegacyPaymentPacketStateReducer? PacketStateReducer { get; init; }
    internal LegacyTerminalConnectionFailureHandler? ConnectionFailureHandler { get; init; }
    internal LegacyPaymentTerminalIdentityCoordinator? TerminalIdentityCoordinator { get; init; }
    internal LegacyPaymentPacketLoopCoordinator? PacketLoopCoordinator { get; init; }
    /// <summary>
    /// Not applied directly; it is forwarded to LegacyTerminalTransportDefaultsFactory.Create.
    /// </summary>
    internal LegacyTerminalSubnetScanCoordinator? SubnetScanCoordinator { get; init; }
    internal LegacyPaymentPacketBuildCoordinator? PacketBuildCoordinator { get; init; }
    internal LegacyPaymentConfirmPolicyCoordinator? ConfirmPolicyCoordinator { get; init; }
    internal LegacyPaymentPacketClassificationCoordinator? PacketClassificationCoordinator { get; init; }
    internal LegacyPaymentMessageDataCoordinator? MessageDataCoordinator { get; init; }
    internal LegacyPaymentPacketParseCoordinator? PacketParseCoordinator { get; init; }
    internal LegacyPaymentPacketFrameCoordinator? PacketFrameCoordinator { get; init; }
    internal LegacyPaymentTerminalSessionPreparationCoordinator? SessionPreparationCoordinator { get; init; }
    internal LegacyPaymentInitialPacketCoordinator? InitialPacketCoordinator { get; init; }
    /// <summary>
    /// Replacing this bypasses the default's wiring to the resolved loop, reducer and runner.
    /// </summary>
    internal LegacyPaymentPacketProcessingCoordinator? PacketProcessingCoordinator { get; init; }
    /// <summary>
    /// Not applied directly; it is forwarded to LegacyTerminalTransportDefaultsFactory.Create.
    /// </summary>
    internal LegacyTerminalConnectionAndScanCoordinator? ConnectionAndScanCoordinator { get; init; }
    internal LegacyTerminalSubnetScanRunner? SubnetScanRunner { get; init; }
}
