/*
 * Bundles a data object, an async auth delegate returning an ok flag and token, and info, warn and
 * error log callbacks, all required at initialization.
 */
namespace QuataVik;

using QuataVik.Legacy;

internal sealed class LegacySessionStartupContext
{
	internal required QuataVik.Legacy.Data MainData { get; init; }
	internal required Func<string, Guid, Task<(bool Ok, QuataVik.Legacy.JsonWebToken Token)>> LegacyJsAuthAsync { get; init; }
	internal required Action<string> LogInfo { get; init; }
	internal required Action<string> LogWarn { get; init; }
	internal required Action<string> LogError { get; init; }
}
