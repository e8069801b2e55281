using ReactiveUI;

namespace QuataVik.ViewModels;

/// <summary>One node (folder or object) of the S3 browser tree.</summary>
public sealed class S3NodeViewModel : ReactiveObject
{
}
