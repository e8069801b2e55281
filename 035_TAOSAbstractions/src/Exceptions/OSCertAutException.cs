/*
 * Integration exception that carries the whole certificate auth result; read its CertStatus only
 * after ApiStatus is Success, since that getter throws otherwise.
 */
using TA.OS.Abstractions.Models.Auth;

namespace TA.OS.Abstractions.Exceptions;

public class OSCertAutException : OSIntegrationException
{
	public OSCertAutException(string message, CertAuthResult certAuthResult) : base(message)
	{
		CertAuthResult = certAuthResult;
	}

	public CertAuthResult CertAuthResult { get; }
}
