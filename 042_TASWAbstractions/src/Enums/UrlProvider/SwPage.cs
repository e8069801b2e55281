namespace TA.SW.Abstractions.Enums.UrlProvider
{
    /// <summary>
    /// Base page for ISwUrlProvider URLs; ConfigStartPage is the zero default.
    /// </summary>
    public enum SwPage
    {
        ConfigStartPage,
        AutoSign,
        AutoImport,
        SetupProxyServer
    }
}
