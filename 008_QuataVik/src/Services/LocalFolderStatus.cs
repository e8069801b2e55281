/*
 * Immutable record giving a local folder's path, state, file count and detail text.
 */
namespace QuataVik.Services;
using QuataVik.Services.Abstractions;

public sealed record LocalFolderStatus(
	string Path,
	LocalFolderState State,
	int FileCount,
	string Detail);
