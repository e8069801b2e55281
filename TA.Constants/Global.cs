namespace TA.Constants
{
    public static class Global
    {
        public const string AgentAppName = "BelsaNia";

        public const string CompanyName = "Jalmevo";

        /// <summary>
        /// Downloads are taken only from addresses starting with this lower-case prefix. The
        /// variable TA_VALID_DOWNLOAD_URI sets it; by default it is this machine.
        /// </summary>
        public static string ValidJalmevoDownloadUri { get; set; } = Settings.Text("TA_VALID_DOWNLOAD_URI", "http://127.0.0.1:").ToLowerInvariant();
    }
}
