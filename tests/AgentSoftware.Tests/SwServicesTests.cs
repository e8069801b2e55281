using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using TA.SW.Abstractions.Enums.UrlProvider;
using TA.SW.Services.Configurations;
using TA.SW.Services.Impls.Support;

namespace AgentSoftware.Tests;

public class SwServicesTests
{
    private static SwConfiguration Config() => new(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["SwConfiguration:InstallationServiceUrl"] = "http://127.0.0.1:5000/setup",
        ["SwConfiguration:SetupProxyServerUrlPath"] = "/proxy",
        ["SwConfiguration:AutoImportUrlPath"] = "/import/{0}",
    }).Build());

    [Fact]
    public void SwUrlProvider_builds_page_urls_with_utm_tags()
    {
        var provider = new SwUrlProvider(Config(), NullLogger<SwUrlProvider>.Instance);

        Assert.Equal("http://127.0.0.1:5000/setup/proxy?utm_source=belsania&utm_medium=error_resolve&utm_campaign=network_update_error",
            provider.GetUrl(SwPage.SetupProxyServer, UtmMedium.ErrorResolve, UtmCampaign.NetworkError));
        Assert.Equal("http://127.0.0.1:5000/setup/import/42?utm_source=belsania&utm_medium=context_menu&utm_campaign=user_request",
            provider.GetUrlWithDefaultUtm(SwPage.AutoImport, null, "42"));
    }
}
