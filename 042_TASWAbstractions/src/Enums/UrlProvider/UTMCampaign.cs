/*
 * The campaign value passed to ISwUrlProvider.GetUrl when it builds a tagged URL.
 */
namespace TA.SW.Abstractions.Enums.UrlProvider
{
    public enum UtmCampaign
    {
        UserRequest,
        NetworkError,
        Other
    }
}
