/*
 * Two property bags for the legacy fiscal dependencies. LegacyFiskalOverrides lets a caller
 * replace any collaborator, and LegacyFiskalDependencyBundle carries the resolved set. Every
 * override is optional and init-only, so a caller sets only the pieces to replace. Every bundle
 * property is required, so a bundle can only be created with all twelve set. Some entries change
 * name between the two, e.g. RequestUpdateRunner fills RequestUpdateCoordinator and
 * SubnetScanRunner fills SubnetScanExecutionCoordinator.
 */
using QuataVik.Legacy.Transport;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalOverrides
{
    internal LegacyFiskalTerminalTransportOrchestrator? TransportOrchestrator { get; init; }
    internal LegacyFiskalPosSessionCoordinator? SessionCoordinator { get; init; }
    internal LegacyTerminalRequestUpdateRunner? RequestUpdateRunner { get; init; }
    internal LegacyFiskalCommandInterpreter? CommandInterpreter { get; init; }
    internal LegacyFiskalCommandExecutionCoordinator? CommandExecutionCoordinator { get; init; }
    internal LegacyTerminalConnectionFailureHandler? ConnectionFailureHandler { get; init; }
    /// <summary>
    /// The factory does not apply this directly. It is passed to the transport defaults factory.
    /// </summary>
    internal LegacyTerminalSubnetScanCoordinator? SubnetScanCoordinator { get; init; }
    internal LegacyFiskalPosSessionPreparationCoordinator? SessionPreparationCoordinator { get; init; }
    internal LegacyFiskalPosUpdateClosureCoordinator? PosUpdateClosureCoordinator { get; init; }
    /// <summary>
    /// Also passed to the transport defaults factory rather than placed in the bundle as is.
    /// </summary>
    internal LegacyTerminalConnectionAndScanCoordinator? ConnectionAndScanCoordinator { get; init; }
    internal LegacyTerminalSessionRuntimeCoordinator? TerminalSessionRuntimeCoordinator { get; init; }
    internal LegacyTerminalSubnetScanRunner? SubnetScanRunner { get; init; }
}

internal sealed class LegacyFiskalDependencyBundle
{
    internal required LegacyFiskalTerminalTransportOrchestrator TransportOrchestrator { get; init; }
    internal required LegacyFiskalPosSessionCoordinator SessionCoordinator { get; init; }
    internal required LegacyTerminalRequestUpdateRunner RequestUpdateCoordinator { get; init; }
    internal required LegacyFiskalCommandInterpreter CommandInterpreter { get; init; }
    internal required LegacyFiskalCommandExecutionCoordinator CommandExecutionCoordinator { get; init; }
    internal required LegacyTerminalConnectionFailureHandler ConnectionFailureCoordinator { get; init; }
    internal required LegacyTerminalSubnetScanCoordinator SubnetScanCoordinator { get; init; }
    internal required LegacyFiskalPosSessionPreparationCoordinator SessionPreparationCoordinator { get; init; }
    internal required LegacyFiskalPosUpdateClosureCoordinator PosUpdateClosureCoordinator { get; init; }
    internal required LegacyTerminalConnectionAndScanCoordinator ConnectionAndScanCoordinator { get; init; }
    internal required LegacyTerminalSessionRuntimeCoordinator TerminalSessionRuntimeCoordinator { get; init; }
    internal required LegacyTerminalSubnetScanRunner SubnetScanExecutionCoordinator { get; init; }
}
