/*
 * Lists certificate states; CertAuthResult hands out a token only for Correct.
 */
namespace TA.OS.Abstractions.Enums.Auth;

public enum CertWorkStatus
{
	None,
	Correct,
	CryptoError,
	NotFoundPrivateKey,
	Expired,
	WrongPin
}
