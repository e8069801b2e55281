using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AuthorizationService.Abstractions.Dto;

namespace AuthorizationService.Abstractions.Client
{
    /// <summary>Client of the auth service that renews an organisation's tokens.</summary>
    public interface IAuthServiceClient
    {
        /// <summary>The proxy the client's requests go through (its value may be null: no proxy).</summary>
        void InitProxy(Lazy<IWebProxy> proxy);

        /// <summary>A new token pair for a refresh token; <see cref="Exceptions.AuthServiceException"/> when the service refuses it.</summary>
        Task<TokenOperationResponse> RefreshToken(string refreshToken, CancellationToken cancellationToken);
    }
}

namespace AuthorizationService.Abstractions.Dto
{
    /// <summary>Tokens issued by the auth service, with their expiry times (UTC).</summary>
    public class TokenOperationResponse
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiresIn { get; set; }
        public DateTime RefreshExpiresIn { get; set; }
    }
}

namespace AuthorizationService.Abstractions.Exceptions
{
    /// <summary>The auth service answered with an error (for example a refresh token it no longer accepts).</summary>
    public class AuthServiceException : Exception
    {
        public AuthServiceException(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
