namespace MinIOS3
{
    public partial class MinioService
    {
        /// <summary>
        /// Result of a single watcher upload attempt, private to MinioService.
        /// </summary>
        private enum WatcherUploadOutcome
        {
            Uploaded,
            Skipped,
            Failed
        }
    }
}
