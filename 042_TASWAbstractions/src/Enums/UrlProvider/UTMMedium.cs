/*
 * The medium value passed to ISwUrlProvider.GetUrl together with the campaign.
 */
namespace TA.SW.Abstractions.Enums.UrlProvider
{
    public enum UtmMedium
    {
        ContextMenu,
        ErrorResolve
    }
}
