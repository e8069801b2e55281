namespace TA.Constants.Ports
{
    /// <summary>
    /// Ports of the terminal (master) agent. Each is set by its variable (TA_TERMINAL_HTTP_PORT,
    /// TA_TERMINAL_HTTPS_PORT) or else is a port free on loopback at start.
    /// </summary>
    public static class TerminalDefaultPorts
    {
        public static int DefaultHttpPort { get; set; } = Settings.Port("TA_TERMINAL_HTTP_PORT");

        public static int DefaultHttpsPort { get; set; } = Settings.Port("TA_TERMINAL_HTTPS_PORT");
    }
}
