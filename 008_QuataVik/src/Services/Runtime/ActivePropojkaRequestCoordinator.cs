/*
 * Tracks at most one in-flight request so it can be aborted later from elsewhere. Register
 * replaces any earlier request, and Clear removes it only when the ids match.
 * AbortActiveRequestAsync detaches the request under the lock before awaiting its abort, and it
 * reports any failure as false rather than throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Runtime;

internal sealed class ActivePropojkaRequestCoordinator : IActivePropojkaRequestCoordinator
{
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private readonly object _gate = new();
    private ActivePropojkaRequest? _activeRequest;

    public void Register(ActivePropojkaRequest request)
    {
        lock (_gate)
        {
            _activeRequest = request;
        }
    }

    public void Clear(Guid requestId)
    {
        lock (_gate)
        {
            // The id check stops a request that is finishing from clearing a newer request
            // registered after it.
            if (_activeRequest?.RequestId == requestId)
            {
                _activeRequest = null;
            }
        }
    }

    public async Task<bool> AbortActiveRequestAsync(string abortReasonCode, string abortMessage, CancellationToken cancellationToken)
    {
        ActivePropojkaRequest? activeRequest;

        lock (_gate)
        {
            // Taking and nulling the field in one locked step means a second concurrent abort sees
            // null and returns false. It also keeps the lock from being held across the await.
            activeRequest = _activeRequest;
            _activeRequest = null;
        }

        if (activeRequest is null)
        {
            return false;
        }

        try
        {
            var command = new PropojkaAbortCommand(abortReasonCode, abortMessage);
            return await activeRequest.AbortAsync(command, cancellationToken);
        }
        catch (Exception exception)
        {
            // Every exception from the abort, including cancellation, is logged and turned into
            // false.
            Log.Error(
                exception,
                "Failed to abort active Propojka request during app shutdown. requestId={RequestId}",
                activeRequest.RequestId);
            return false;
        }
    }
}
