/*
 * Internal contract that dispatches an integer mode against an ILegacyModeHost asynchronously and
 * returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Startup;

internal interface ICommandModeDispatcher
{
    Task<bool> DispatchAsync(ILegacyModeHost mainForm, int mode, CancellationToken token);
}
