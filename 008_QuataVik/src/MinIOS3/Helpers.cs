namespace MinIOS3
{
    class Helpers
    {
        // Default počet běhů paralelně pro mirror
        public static int MIRROR_FILE_CONCURRENCY_MAX = 4;
        /// <summary>
        /// Debounce interval in milliseconds.
        /// </summary>
        public static int WATCHER_DEBOUNCE_INTERVAL_DEFAULT = 1000;
    }
}
