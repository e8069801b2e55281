namespace QuataVik.Services;

/// <summary>
/// Why a selected root was not accepted. <paramref name="ConflictingRoot"/> is the
/// configured root the rejected folder overlaps and <paramref name="Message"/> is the
/// messagebox-ready, plain-language explanation shown to the user.
/// </summary>
internal sealed record SyncRootConflict(
    SyncRootOverlapKind Kind,
    string ConflictingRoot,
    string Message);
