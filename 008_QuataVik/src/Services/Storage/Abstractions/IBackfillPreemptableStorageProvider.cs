/*
 * Two requests tagged with a reason, to preempt backfill or to run it now, each returning a bool.
 */
namespace QuataVik.Services.Storage.Abstractions;

public interface IBackfillPreemptableStorageProvider
{
    bool TryRequestBackfillPreemption(string reason);
    bool TryRequestBackfillRunNow(string reason);
}
