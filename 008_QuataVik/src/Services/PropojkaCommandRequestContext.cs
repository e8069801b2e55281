/*
 * Request id and completion endpoint, plus an optional path (empty by default), device id and
 * sample limit (null by default).
 */
namespace QuataVik.Services.Abstractions;

internal sealed record PropojkaCommandRequestContext(
	Guid RequestId,
	string CompleteRequestEp,
	string Path = "",
	Guid? IdDevice = null,
	int? SampleLimit = null);
