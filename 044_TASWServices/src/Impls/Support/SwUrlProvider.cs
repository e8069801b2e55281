/*
 * Builds setup-wizard URLs by joining the configured installation-service root with a page path
 * from a dictionary filled once in the constructor. That path is optionally extended and filled
 * with parameters, and then utm query parameters are added. GetUrlWithDefaultUtm is a shorthand
 * for the context-menu and user-request tags. If building the page path throws, the error is
 * logged and the bare root is used instead.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Enums.UrlProvider;
using TA.SW.Abstractions.Services.Support;
// ReSharper disable InvertIf

namespace TA.SW.Services.Impls.Support
{
    public class SwUrlProvider : ISwUrlProvider
    {
        private readonly ISwConfiguration _swConfig;
        private readonly ILogger<SwUrlProvider> _logger;
        /// <summary>
        /// The dictionary is filled once from configuration, so later configuration changes are not
        /// picked up. An SwPage value without an entry throws KeyNotFoundException, which
        /// GetSwPageUrl catches.
        /// </summary>
        private readonly Dictionary<SwPage, string> _swUrlsDict;

        #region ctor

        public SwUrlProvider(ISwConfiguration swConfig, ILogger<SwUrlProvider> logger)
        {
            _swConfig = swConfig;
            _logger = logger;
            _swUrlsDict = InitSwPageDictionary();
        }

        #endregion

        public string GetUrlWithDefaultUtm(SwPage basePage, string additionalPath = null, params string[] additionalParams) =>
            GetUrl(basePage, UtmMedium.ContextMenu, UtmCampaign.UserRequest, additionalPath, additionalParams);

        public string GetUrl(SwPage basePage, UtmMedium medium, UtmCampaign campaign, string additionalPath = null, params string[] additionalParams)
        {
            var builder = new UriBuilder(GetSwPageUrl(basePage, additionalPath, additionalParams));
            // Any query already present in the page path is kept, and the indexer assignments
            // below overwrite keys of the same name. A medium or campaign value not handled by the
            // switches leaves that key unset.
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["utm_source"] = "belsania";
            switch (medium)
            {
                case UtmMedium.ContextMenu:
                    query["utm_medium"] = "context_menu";
                    break;
                case UtmMedium.ErrorResolve:
                    query["utm_medium"] = "error_resolve";
                    break;
            }

            switch (campaign)
            {
                case UtmCampaign.UserRequest:
                    query["utm_campaign"] = "user_request";
                    break;
                case UtmCampaign.NetworkError:
                    query["utm_campaign"] = "network_update_error";
                    break;
                case UtmCampaign.Other:
                    query["utm_campaign"] = "other";
                    break;
            }

            builder.Query = query.ToString();
            return builder.ToString();
        }

        private Dictionary<SwPage, string> InitSwPageDictionary() =>
            new Dictionary<SwPage, string>
            {
                { SwPage.ConfigStartPage, string.Empty },
                { SwPage.SetupProxyServer, _swConfig.SetupProxyServerUrlPath },
                { SwPage.AutoImport, _swConfig.AutoImportUrlPath },
                { SwPage.AutoSign, _swConfig.AutoSignUrlPath },
            };


        private string GetSwPageUrl(SwPage swPage, string additionalPath, string[] additionalParams)
        {
            var rootUrl = _swConfig.InstallationServiceUrl;
            try
            {
                // additionalPath is appended before formatting, so placeholders may come from
                // either part. For example, a configured path "sign/{0}" with params ["abc"]
                // yields "sign/abc".
                var pagePath = GetUrlPartRespectingParams(_swUrlsDict[swPage] + additionalPath,
                    additionalParams);
                // This is plain concatenation with no slash inserted, so the configured root and
                // paths must carry their own separators.
                return rootUrl + pagePath;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Не удалось получить часть Url мастера настройки для страницы типа {swPage} с параметрами {string.Join(' ', additionalParams ?? Array.Empty<string>())}. Возвращаем базовую url мастера настройки как failsafe.");
                return rootUrl;
            }
        }

        /// <summary>
        /// When parameters are given, a placeholder index past the end of the array throws
        /// FormatException, which GetSwPageUrl turns into the root-URL fallback.
        /// </summary>
        private string GetUrlPartRespectingParams(string urlPart, string[] additionalParams) =>
            string.IsNullOrEmpty(urlPart) || additionalParams == null || additionalParams.Length < 1
                ? urlPart
                : string.Format(urlPart, additionalParams);
    }
}
