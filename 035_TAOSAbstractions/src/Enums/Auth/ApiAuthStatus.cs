/*
 * Lists the possible outcomes of a call to the authentication API.
 */
namespace TA.OS.Abstractions.Enums.Auth;

public enum ApiAuthStatus
{
	Success,
	NoAccess,
	ClientError,
	ServerError,
	NoInternetConnection,
	OtherError,
}
