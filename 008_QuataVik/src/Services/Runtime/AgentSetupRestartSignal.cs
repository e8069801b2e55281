/*
 * Holds a one-shot restart flag. RequestRestart sets it to 1 atomically, and
 * TryConsumeRestartRequest resets it to 0 and returns whether it was set. Repeated requests before
 * a consume count once.
 */
using System.Threading;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

internal sealed class AgentSetupRestartSignal : IAgentSetupRestartSignal
{
    private int _restartRequested;

    public void RequestRestart()
    {
        Interlocked.Exchange(ref _restartRequested, 1);
    }

    public bool TryConsumeRestartRequest()
    {
        return Interlocked.Exchange(ref _restartRequested, 0) == 1;
    }
}
