using System.Collections.ObjectModel;
using ReactiveUI;

namespace QuataVik.ViewModels;

/// <summary>
/// One node of the S3 browser tree: a folder (prefix) or an object. A folder loads its children
/// the first time it is expanded, unless it already holds them (comparison trees).
/// </summary>
public sealed class S3NodeViewModel : ReactiveObject
{
    private readonly Func<S3NodeViewModel, Task>? _onExpand;
    private bool _isExpanded;
    private bool _loaded;
    private DiffStatus _diff;

    public S3NodeViewModel(bool isDir, string name, string fullPath, string prefix, Func<S3NodeViewModel, Task>? onExpand, bool addPlaceholder)
    {
        IsDir = isDir;
        Name = name;
        FullPath = fullPath;
        Prefix = prefix;
        _onExpand = onExpand;
        IsPlaceholder = addPlaceholder;
    }

    public bool IsDir { get; }
    public string Name { get; }
    public string FullPath { get; }
    public string Prefix { get; }

    /// <summary>The "loading" child a folder shows until its children are listed.</summary>
    public bool IsPlaceholder { get; }

    public S3NodeViewModel? Parent { get; set; }
    public ObservableCollection<S3NodeViewModel> Children { get; } = new();

    /// <summary>Set on nodes that already hold their children, so expanding lists nothing.</summary>
    public bool DisableLazyLoad { get; set; }

    public DiffStatus Diff
    {
        get => _diff;
        set => this.RaiseAndSetIfChanged(ref _diff, value);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            this.RaiseAndSetIfChanged(ref _isExpanded, value);
            if (value && IsDir && !DisableLazyLoad && !_loaded && _onExpand is not null)
            {
                _loaded = true;
                _ = _onExpand(this);
            }
        }
    }

    public override string ToString() => IsPlaceholder ? "…" : Name;
}
