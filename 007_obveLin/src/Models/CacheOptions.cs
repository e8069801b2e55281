using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;

namespace obveLin.Models;

/// <summary>
/// Disk (data) cache settings handed to the back-end.
/// </summary>
public partial class CacheOptions : ObservableValidator
{
    [property: JsonPropertyName("disk_cache_enabled")]
    [ObservableProperty]
    private bool _diskCacheEnabled;

    [property: JsonPropertyName("disk_cache_location")]
    [ObservableProperty]
    private string _diskCacheLocation = "";

    [property: JsonPropertyName("disk_cache_size_mb")]
    [ObservableProperty]
    private int _diskCacheSizeMB = 10240;
}
