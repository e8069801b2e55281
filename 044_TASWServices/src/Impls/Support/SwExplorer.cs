/*
 * Opens setup-wizard pages on request. Each public method logs what it is about to open, asks the
 * injected ISwUrlProvider for the page address and passes it to ExplorerOperator.TryOpenUrl. The
 * four user-facing methods use the provider's default tracking parameters. The proxy error variant
 * builds the same proxy page with error-specific ones. No state is kept besides the two injected
 * services.
 */
using Helpers;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Services.Support;

namespace TA.SW.Services.Impls.Support
{
    public class SwExplorer : ISwExplorer
    {
        private readonly ILogger<SwExplorer> _logger;
        private readonly ISwUrlProvider _urlProvider;

        public SwExplorer(ILogger<SwExplorer> logger, ISwUrlProvider urlProvider)
        {
            _logger = logger;
            _urlProvider = urlProvider;
        }

        public void OpenSetupWorkplaceUrl()
        {
            _logger.LogInformation("Пытаемся открыть страницу настройки рабочего места");
            // ConfigStartPage maps to an empty path in the provider, so this opens the bare
            // installation-service root with only the tracking query added.
            var url = _urlProvider.GetUrlWithDefaultUtm(Abstractions.Enums.UrlProvider.SwPage.ConfigStartPage);
            ExplorerOperator.TryOpenUrl(url);
        }

        public void OpenAutoImportFilesInOnlineSprinterUrl()
        {
            _logger.LogInformation("Пытаемся открыть страницу автозагрузки файлов в Онлайн-Спринтер");
            var url = _urlProvider.GetUrlWithDefaultUtm(Abstractions.Enums.UrlProvider.SwPage.AutoImport);
            ExplorerOperator.TryOpenUrl(url);
        }

        public void OpenAutoSignDocsUrl()
        {
            _logger.LogInformation("Пытаемся открыть страницу автоматического подписания документов");
            var url = _urlProvider.GetUrlWithDefaultUtm(Abstractions.Enums.UrlProvider.SwPage.AutoSign);
            ExplorerOperator.TryOpenUrl(url);
        }

        public void OpenSetupProxyServerUrl()
        {
            _logger.LogInformation("Пытаемся открыть страницу настройки прокси-сервера");
            var url = _urlProvider.GetUrlWithDefaultUtm(Abstractions.Enums.UrlProvider.SwPage.SetupProxyServer);
            ExplorerOperator.TryOpenUrl(url);
        }

        public void OpenSetupProxyServerUrlError()
        {
            // This opens the same page as OpenSetupProxyServerUrl, but logs a warning and tags the
            // link error_resolve and network_update_error instead of the context-menu and
            // user-request defaults.
            _logger.LogWarning(
                "Произошла ошибка, связанная с подключением. Пытаемся открыть страницу настройки прокси-сервера");
            var url = _urlProvider.GetUrl(Abstractions.Enums.UrlProvider.SwPage.SetupProxyServer,
                Abstractions.Enums.UrlProvider.UtmMedium.ErrorResolve, Abstractions.Enums.UrlProvider.UtmCampaign.NetworkError);
            ExplorerOperator.TryOpenUrl(url);
        }
    }
}
