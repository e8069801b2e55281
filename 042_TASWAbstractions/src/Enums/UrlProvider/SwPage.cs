namespace TA.SW.Abstractions.Enums.UrlProvider
{
    /// <summary>
    /// Base page for ISwUrlProvider URLs; Master is the zero default.
    /// </summary>
    public enum SwPage
    {
        Master,
        AutoSign,
        AutoImport,
        SetupProxy
    }
}
