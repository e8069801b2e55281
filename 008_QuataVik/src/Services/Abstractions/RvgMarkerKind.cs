/*
 * Kind of filesystem marker to look for: a directory, a file or a file extension.
 */
namespace QuataVik.Services.Abstractions;

public enum RvgMarkerKind
{
    Directory,
    File,
    FileExtension
}
