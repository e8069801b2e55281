namespace TA.Constants.Ports
{
    /// <summary>
    /// The agent's own default ports. Each is set by its variable (TA_DEFAULT_HTTP_PORT,
    /// TA_DEFAULT_HTTPS_PORT, TA_DEFAULT_WSS_PORT) or else is a port free on loopback at start.
    /// </summary>
    public static class DefaultPorts
    {
        public static int DefaultHttpPort { get; set; } = Settings.Port("TA_DEFAULT_HTTP_PORT");

        public static int DefaultHttpsPort { get; set; } = Settings.Port("TA_DEFAULT_HTTPS_PORT");

        public static int DefaultWssPort { get; set; } = Settings.Port("TA_DEFAULT_WSS_PORT");
    }
}
