using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

/// <summary>
/// One configured mount: a cloud root (path style, e.g. "/quaronex/s3/bucket") shown at a local path.
/// </summary>
public partial class QuaronexMount : ObservableValidator
{
    [Required]
    [ObservableProperty]
    private string _mountName = "";

    [Required]
    [ObservableProperty]
    private string _mountPath = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CloudRootProtocolStyle))]
    private string? _cloudRoot = "/quaronex/";

    /// <summary>
    /// The cloud root as a URI ("s3://bucket/prefix"); empty for the root of all providers.
    /// </summary>
    [JsonIgnore]
    public string CloudRootProtocolStyle
    {
        get
        {
            var parts = (CloudRoot ?? "").Trim('/').Split('/', 3);
            if (parts.Length < 2 || parts[0] != "quaronex" || parts[1].Length == 0) return "";
            return parts[1] + "://" + (parts.Length == 3 ? parts[2] : "");
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMounted), nameof(CanToggle), nameof(ToggleToolTip))]
    private bool _enabled;

    [JsonIgnore]
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMounted), nameof(CanToggle), nameof(ToggleToolTip), nameof(IsBusy), nameof(CanSelect))]
    private bool _inProgress;

    [ObservableProperty]
    private List<ProviderBucketPairs> _filteredBuckets = [];

    /// <summary>Mount options: read-only files, POSIX metadata, real-time collaboration sync.</summary>
    [ObservableProperty] private bool _readOnly;
    [ObservableProperty] private bool _posixMetadata;
    [ObservableProperty] private bool _collaborationSync;

    [JsonIgnore] public bool IsMounted => Enabled && !InProgress;
    [JsonIgnore] public bool CanToggle => !InProgress;
    [JsonIgnore] public string ToggleToolTip => InProgress ? "Mount state changing" : Enabled ? "Unmount" : "Mount";
    [JsonIgnore] public bool IsBusy => InProgress;
    [JsonIgnore] public bool CanSelect => !InProgress;

    [JsonIgnore]
    [ObservableProperty]
    private bool _isSelected;
}
