/*
 * Exposes IsBusy and a TryBegin/End pair, with TryBegin reporting its outcome as a bool.
 */
namespace QuataVik.Services.Startup;

public interface ICommandInvocationGuard
{
    bool IsBusy { get; }
    bool TryBegin(string protocolUri, ActivationSource source);
    void End();
}
