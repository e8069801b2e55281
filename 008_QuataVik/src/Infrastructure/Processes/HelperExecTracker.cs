namespace QuataVik.Infrastructure.Processes;

/// <summary>Named by an import of the MinIO service; it tracks nothing in this build.</summary>
internal static class HelperExecTracker
{
}
