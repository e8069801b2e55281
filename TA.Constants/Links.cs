namespace TA.Constants
{
    public static class Links
    {
        /// <summary>
        /// User help pages, under the base address set by the variable TA_HELP_BASE_URL (by
        /// default this machine).
        /// </summary>
        public static class UserHelps
        {
            public static string BaseUrl { get; set; } = Settings.Text("TA_HELP_BASE_URL", "http://127.0.0.1/help/");

            public static string TokenLockedInstruction => BaseUrl + "token-locked";

            public static string MasterAgentUnavailableError => BaseUrl + "master-agent-unavailable";

            public static string CpLicenseWillExpireSoonInstruction => BaseUrl + "cp-license-will-expire-soon";

            public static string CpLicenseExpiredInstruction => BaseUrl + "cp-license-expired";
        }
    }
}
