/*
 * Holds the outcome of certificate authentication and guards its parts: CertStatus can be read
 * only when ApiStatus is Success, and ResultToken only when the certificate status is also
 * Correct; otherwise the getters throw IncorrectOperationException.
 */
using TA.OS.Abstractions.Enums.Auth;
using TA.OS.Abstractions.Exceptions;

namespace TA.OS.Abstractions.Models.Auth;

public class CertAuthResult
{
	private CertWorkStatus _certStatus;
	private string _resultToken;

	public ApiAuthStatus ApiStatus { get; set; }
	public int ServerResponseCode { get; set; }

	public CertWorkStatus CertStatus
	{
		get =>
			ApiStatus == ApiAuthStatus.Success
				? _certStatus
				: throw new IncorrectOperationException($"Попытка получить статус сертификата когда проблемы при работе с API {ApiStatus}");
		// Setters never check, so fields may be set in any order; checks happen on read.
		set => _certStatus = value;
	}

	public string ResultToken
	{
		get =>
			ApiStatus == ApiAuthStatus.Success && _certStatus == CertWorkStatus.Correct
				? _resultToken
				: throw new IncorrectOperationException($"Получать токен нельзя при таком статусе работы с апи [{ApiStatus}] и работы с сертом [{_certStatus}]");
		set => _resultToken = value;
	}

	/// <summary>
	/// Same test as the ResultToken getter without throwing, e.g. Success with WrongPin gives
	/// false.
	/// </summary>
	public bool CanTokenUse => ApiStatus == ApiAuthStatus.Success
	                           && _certStatus == CertWorkStatus.Correct;
}
