using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using AuthorizationService.Abstractions.Client;
using AuthorizationService.Abstractions.Dto;
using AuthorizationService.Abstractions.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace AuthorizationService
{
    public static class AuthServiceClientInfrastructure
    {
        public static IServiceCollection DeployAuthServiceClient(this IServiceCollection services)
        {
            return services.AddSingleton<IAuthServiceClient, AuthServiceClient>();
        }
    }

    /// <summary>
    /// Renews tokens at the auth service's OAuth 2 token endpoint ("AuthServiceConfig:Address" +
    /// "/connect/token", grant type refresh_token).
    /// </summary>
    public class AuthServiceClient : IAuthServiceClient
    {
        private readonly IConfigurationSection _config;
        private Lazy<IWebProxy> _proxy;
        private HttpClient _httpClient;

        public AuthServiceClient(IConfiguration configuration)
        {
            _config = configuration.GetSection("AuthServiceConfig");
        }

        public void InitProxy(Lazy<IWebProxy> proxy)
        {
            _proxy = proxy;
        }

        public async Task<TokenOperationResponse> RefreshToken(string refreshToken, CancellationToken cancellationToken)
        {
            _httpClient ??= new HttpClient(new HttpClientHandler { Proxy = _proxy?.Value, UseProxy = _proxy?.Value != null });
            using var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = refreshToken ?? string.Empty
            });
            using var response = await _httpClient.PostAsync(_config["Address"]?.TrimEnd('/') + "/connect/token", content, cancellationToken);
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                throw new AuthServiceException($"The auth service refused the token: [{(int)response.StatusCode}] {body}", response.StatusCode);
            }

            using var json = JsonDocument.Parse(body);
            var root = json.RootElement;
            var now = DateTime.UtcNow;
            return new TokenOperationResponse
            {
                AccessToken = root.GetProperty("access_token").GetString(),
                RefreshToken = root.GetProperty("refresh_token").GetString(),
                ExpiresIn = now.AddSeconds(root.GetProperty("expires_in").GetDouble()),
                RefreshExpiresIn = now.AddSeconds(root.GetProperty("refresh_expires_in").GetDouble())
            };
        }
    }
}
