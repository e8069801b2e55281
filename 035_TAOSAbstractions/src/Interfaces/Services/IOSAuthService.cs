/*
 * Authenticates an abonent by certificate, returning a CertAuthResult whose statuses tell whether
 * its token may be used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TA.OS.Abstractions.Models.Auth;

namespace TA.OS.Abstractions.Interfaces.Services;

public interface IOSAuthService
{
	Task<CertAuthResult> AuthByCert(Guid abonentId, CertToAuthInfo certToAuthInfo, CancellationToken cancellationToken);
}
