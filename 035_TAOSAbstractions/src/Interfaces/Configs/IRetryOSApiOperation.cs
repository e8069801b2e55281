/*
 * Retry settings for API calls; shares its name with the retry service interface in
 * Interfaces.Services, so imports must pick the right namespace.
 */
using System;

namespace TA.OS.Abstractions.Interfaces.Configs;

public interface IRetryOSApiOperation
{
	int Count { get; }
	TimeSpan FirstDelay { get; }
	TimeSpan CommonDifferenceOfDelays { get; }
	TimeSpan MaxDelay { get; }
}
