/*
 * Starts named loops from a period, an error message and a cancellable async tick delegate, with
 * StopAll for ending them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Services.Startup;

public interface IDaemonBackgroundSupervisor
{
    void StartPeriodicLoop(
        string loopName,
        TimeSpan period,
        string errorMessage,
        Func<CancellationToken, Task> tickAsync,
        CancellationToken token = default);

    void StopAll();
}
