/*
 * Certificate thumbprint and body sent for authentication, with a check that both are present.
 */
namespace TA.OS.Abstractions.Models.Auth;

public class CertToAuthInfo
{
	public string Thumb { get; set; }
	public string Body { get; set; }

	/// <summary>
	/// Checks Thumb first, so if both are empty only the thumbprint is named; on success
	/// incorrectValue is empty.
	/// </summary>
	public bool IsValid(out string incorrectValue)
	{
		if (string.IsNullOrEmpty(Thumb))
		{
			incorrectValue = "отпечаток сертификата";
			return false;
		}
		if (string.IsNullOrEmpty(Body))
		{
			incorrectValue = "тело сертификата";
			return false;
		}

		incorrectValue = string.Empty;
		return true;
	}
}
