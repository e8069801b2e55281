/*
 * Holds the name of the request header that carries the session token.
 */
namespace TA.OS.Abstractions.Constants;

public class HeaderElement
{
	public static string AuthSessionToken => "Session-token";
}
