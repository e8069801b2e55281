/*
 * Contract for retrying an async operation that returns its result with an IsNeedRetry flag;
 * resWhenRetryNotNormalEnd is the result for a retry run that does not end normally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TA.OS.Abstractions.Interfaces.Services
{
	public interface IRetryOSApiOperation
	{
		Task<T> RetryOperation<T>(
			Func<Task<(T, bool IsNeedRetry)>> operation,
			T resWhenRetryNotNormalEnd,
			CancellationToken cancellationToken,
			string operationName);
	}
}
