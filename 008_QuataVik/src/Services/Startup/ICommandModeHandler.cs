/*
 * Internal handler contract: each implementation names its ModeFlag and handles it against an
 * ILegacyModeHost, returning an OperationResult.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Startup;

internal interface ICommandModeHandler
{
    ModeFlag Mode { get; }
    Task<OperationResult> HandleAsync(ILegacyModeHost mainForm, CancellationToken token);
}
