/*
 * Builds URL strings from an SwPage, an optional extra path and params; GetUrlWithDefaultUtm drops
 * the medium and campaign arguments.
 */
using TA.SW.Abstractions.Enums.UrlProvider;

namespace TA.SW.Abstractions.Services.Support
{
    public interface ISwUrlProvider
    {
        string GetUrl(SwPage basePage, UtmMedium medium, UtmCampaign campaign, string additionalPath = null, params string[] additionalParams);
        string GetUrlWithDefaultUtm(SwPage basePage, string additionalPath = null, params string[] additionalParams);
    }
}
