/*
 * Builds a new HttpClient for each request type. Each client gets its own handler, which uses the
 * configured proxy when one exists, and every client sends Cache-Control: no-cache. Create picks
 * the setup for the type and passes it to CreateHttpClient as actions on the client and on the
 * handler.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using TA.Services.Interfaces.Proxy;

namespace TA.Services.Http;

public class HttpClientCreator : IHttpClientCreator
{
    private readonly ILogger<HttpClientCreator> _logger;
    private readonly IInitialProxy _initialProxy;

    public HttpClientCreator(IInitialProxy initialProxy, ILogger<HttpClientCreator> logger)
    {
        _initialProxy = initialProxy;
        _logger = logger;
    }

    public HttpClient Create(HttpClientType httpClientType = HttpClientType.Base)
    {
        _logger.LogInformation("Создаем httpClient для " + httpClientType);
        // Base, and any type without a case here, falls through to a plain client with only the
        // proxy and the no-cache header.
        switch (httpClientType)
        {
            case HttpClientType.ForApi:
                return CreateHttpClient(httpClient =>
                {
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                });
            case HttpClientType.ForApiWithCustomTimeout:
                return CreateHttpClient(httpClient =>
                {
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                    // This replaces the HttpClient default timeout of 100 seconds.
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                });
            case HttpClientType.InsecureConnection:
                // The callback returns true for every certificate, so this client reports no
                // server certificate errors.
                return CreateHttpClient(httpClientHandlerSetup: httpClientHandler => { httpClientHandler.ServerCertificateCustomValidationCallback = (_, _, _, _) => true; });
        }

        return CreateHttpClient();
    }

    private HttpClient CreateHttpClient(Action<HttpClient>? httpClientSetup = null,
        Action<HttpClientHandler>? httpClientHandlerSetup = null)
    {
        var httpClientHandler = new HttpClientHandler();

        // Reading Value creates the lazy proxy on first use. A null Lazy or a null proxy leaves
        // the handler's default proxy settings in place.
        if (_initialProxy.LazyWebProxy?.Value != null)
        {
            httpClientHandler.Proxy = _initialProxy.LazyWebProxy.Value;
        }

        // Handler setup runs after the proxy is assigned, so it can replace the proxy.
        if (httpClientHandlerSetup != null)
        {
            httpClientHandlerSetup(httpClientHandler);
        }

        var httpClient = new HttpClient(httpClientHandler);

        httpClient.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
        {
            NoCache = true
        };

        // заголовки по умолчанию для всех запросов
        if (httpClientSetup != null)
        {
            httpClientSetup(httpClient);
        }

        return httpClient;
    }
}
