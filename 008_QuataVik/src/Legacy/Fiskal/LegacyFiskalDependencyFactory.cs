/*
 * Builds the full set of legacy fiscal collaborators, taking each from the optional overrides when
 * one is given and otherwise constructing a default. Transport defaults are resolved first,
 * because the transport orchestrator, both scan coordinators, the session runtime coordinator and
 * the subnet scan runner all come from them. The connection-and-scan and subnet-scan overrides go
 * to the defaults factory instead of being applied directly. The request update runner is resolved
 * before the POS update closure coordinator, so a default closure coordinator gets the same runner
 * instance that the bundle holds.
 */
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal static class LegacyFiskalDependencyFactory
{
    /// <summary>
    /// Null overrides give an all-default bundle sharing the one logger. An overrides object with
    /// some null properties gets defaults for just those properties.
    /// </summary>
    internal static LegacyFiskalDependencyBundle Create(
        FastLog logger,
        LegacyFiskalOverrides? overrides = null)
    {
        LegacyTerminalTransportDefaults transportDefaults =
            ResolveTransportDefaults(overrides);
        LegacyFiskalTerminalTransportOrchestrator transportOrchestrator =
            ResolveTransportOrchestrator(overrides, transportDefaults, logger);
        LegacyFiskalPosSessionCoordinator sessionCoordinator =
            overrides?.SessionCoordinator ?? new LegacyFiskalPosSessionCoordinator();
        LegacyTerminalRequestUpdateRunner requestUpdateCoordinator =
            overrides?.RequestUpdateRunner ?? new LegacyTerminalRequestUpdateRunner();
        LegacyFiskalCommandInterpreter commandInterpreter =
            overrides?.CommandInterpreter ?? new LegacyFiskalCommandInterpreter(logger);
        LegacyFiskalCommandExecutionCoordinator commandExecutionCoordinator =
            overrides?.CommandExecutionCoordinator ?? new LegacyFiskalCommandExecutionCoordinator(logger);
        LegacyTerminalConnectionFailureHandler connectionFailureCoordinator =
            overrides?.ConnectionFailureHandler ?? new LegacyTerminalConnectionFailureHandler();
        // No direct override applies here. An override only reaches this value through the
        // defaults factory.
        LegacyTerminalSubnetScanCoordinator subnetScanCoordinator =
            transportDefaults.SubnetScanCoordinator;
        LegacyFiskalPosSessionPreparationCoordinator sessionPreparationCoordinator =
            overrides?.SessionPreparationCoordinator ?? new LegacyFiskalPosSessionPreparationCoordinator(logger);
        // When RequestUpdateRunner is overridden, a default closure coordinator is built with that
        // override.
        LegacyFiskalPosUpdateClosureCoordinator posUpdateClosureCoordinator =
            overrides?.PosUpdateClosureCoordinator ?? new LegacyFiskalPosUpdateClosureCoordinator(logger, requestUpdateCoordinator);
        LegacyTerminalConnectionAndScanCoordinator connectionAndScanCoordinator =
            transportDefaults.ConnectionAndScanCoordinator;
        LegacyTerminalSessionRuntimeCoordinator terminalSessionRuntimeCoordinator =
            overrides?.TerminalSessionRuntimeCoordinator ?? transportDefaults.SessionRuntimeCoordinator;
        LegacyTerminalSubnetScanRunner subnetScanExecutionCoordinator =
            overrides?.SubnetScanRunner ?? transportDefaults.SubnetScanRunner;

        return new LegacyFiskalDependencyBundle
        {
            TransportOrchestrator = transportOrchestrator,
            SessionCoordinator = sessionCoordinator,
            RequestUpdateCoordinator = requestUpdateCoordinator,
            CommandInterpreter = commandInterpreter,
            CommandExecutionCoordinator = commandExecutionCoordinator,
            ConnectionFailureCoordinator = connectionFailureCoordinator,
            SubnetScanCoordinator = subnetScanCoordinator,
            SessionPreparationCoordinator = sessionPreparationCoordinator,
            PosUpdateClosureCoordinator = posUpdateClosureCoordinator,
            ConnectionAndScanCoordinator = connectionAndScanCoordinator,
            TerminalSessionRuntimeCoordinator = terminalSessionRuntimeCoordinator,
            SubnetScanExecutionCoordinator = subnetScanExecutionCoordinator
        };
    }

    /// <summary>
    /// Forwards only the two scan-related overrides. Everything else in the defaults is built by
    /// the factory.
    /// </summary>
    private static LegacyTerminalTransportDefaults ResolveTransportDefaults(LegacyFiskalOverrides? overrides) =>
        LegacyTerminalTransportDefaultsFactory.Create(
            overrides?.ConnectionAndScanCoordinator,
            overrides?.SubnetScanCoordinator);

    /// <summary>
    /// The default orchestrator is built from the socket adapter and runner in the resolved
    /// defaults. An override skips them entirely.
    /// </summary>
    private static LegacyFiskalTerminalTransportOrchestrator ResolveTransportOrchestrator(
        LegacyFiskalOverrides? overrides,
        LegacyTerminalTransportDefaults transportDefaults,
        FastLog logger) =>
        overrides?.TransportOrchestrator ??
        new LegacyFiskalTerminalTransportOrchestrator(
            transportDefaults.SocketTransportAdapter,
            transportDefaults.SocketTransportRunner,
            logger);
}
