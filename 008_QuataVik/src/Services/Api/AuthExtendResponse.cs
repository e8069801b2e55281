/*
 * Holds the token pair, their optional expiry times and an optional active flag returned when
 * authentication is extended.
 */
namespace QuataVik.Services.Api;

internal class AuthExtendResponse
{
    public string BearerToken { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public DateTime? RefreshExpiration { get; set; }
    public DateTime? BearerExpiration { get; set; }
    public bool? Active { get; set; }
}
