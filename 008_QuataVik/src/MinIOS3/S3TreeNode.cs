namespace MinIOS3;

/// <summary>One level entry of a bucket listing.</summary>
public sealed record S3TreeNode(
    bool IsDirectory,
    string Name,
    string FullPath,
    string Prefix,
    IReadOnlyList<S3TreeNode> Children,
    long? Size);
