/*
 * Holds the delegate the state coordinator uses to record a request's outcome.
 */
namespace QuataVik.Legacy.Sign;
using System;
using System.Threading.Tasks;

internal sealed class LegacySignRequestStateContext
{
	internal required Func<Guid, SignProcessInfo, RequestState, Task<bool>> SetRequestStateAsync { get; init; }
}
