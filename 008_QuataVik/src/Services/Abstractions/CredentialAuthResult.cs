/*
 * An authentication outcome is a nested Success, with bearer and refresh tokens, a user id and an
 * optional bearer expiry, or a Failure, with a status code and message.
 */
namespace QuataVik.Services.Abstractions;

public abstract record CredentialAuthResult
{
    public sealed record Success(
        string BearerToken,
        string RefreshToken,
        Guid UserId,
        DateTimeOffset? BearerExpiresAtUtc) : CredentialAuthResult;

    public sealed record Failure(
        int StatusCode,
        string Message) : CredentialAuthResult;
}
