/*
 * Carries one integer setting: the size limit for file metadata JSON.
 */
namespace QuataVik.Services.Abstractions;

public sealed record GlobalSettings(int MaxFileMetadataJsonBytes);
