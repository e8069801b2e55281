namespace QuataVik.Services.Abstractions;

/// <summary>
/// Cross-device repair of missing S3 credentials for profiles pulled from Api.Core.
/// <para>
/// <strong>Flow:</strong> on <c>TryResolve</c> failure, file receiver or watch runtime calls
/// <see cref="MarkRepairPending"/> (sets in-memory flag, fires
/// <c>ExternalDataProfileNotifier.NotifyS3SessionDirty</c>). The orchestrator waits for
/// profile sync to finish, then calls <see cref="EnsureS3SessionAsync"/>. With <c>force=true</c>
/// (S3 <c>fail</c> or <c>401</c>) the Api.Core profile GET is bypassed — device certificate
/// path is tried first. Credentials land on the same <see cref="SessionSlot"/> the S3 resolver
/// reads (profile slot for device path; main slot only after legacy <c>PasswordAuth</c>).
/// </para>
/// <para>
/// Expect <em>two</em> session slots in normal operation: the main desktop login session
/// (in-memory while running) is separate from the S3 profile session (<c>%AppData%</c>). A repair
/// targets the profile slot first; the main slot is only updated on successful password login.
/// </para>
/// </summary>
public interface IS3SessionRepairService
{
    /// <summary>
    /// Only flags the need for repair; the actual repair runs later in EnsureS3SessionAsync.
    /// </summary>
    void MarkRepairPending(string reason);

    /// <summary>
    /// force skips the Api.Core profile GET and goes straight to the device certificate path.
    /// </summary>
    Task<bool> EnsureS3SessionAsync(SessionSlot sourceSlot, CancellationToken cancellationToken = default, bool force = false);
}
