using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.ViewModels.Misc;

namespace obveLin.ViewModels;

/// <summary>
/// Cache options: the disk cache size, and the environment variables handed to the back-end
/// (QUARONEX_OPTIONS always listed, the others removable). A valid change is saved at once.
/// </summary>
public partial class EditCacheOptionsViewModel : ViewModelBase
{
    private readonly IQuaronexMountService _mountService;
    private string _blockStorageCacheSize;

    [ObservableProperty]
    private bool _isAdvancedOptionsExpanded;

    public ObservableCollection<EnvVarOption> CustomEnvVars { get; } = [];

    /// <summary>Edits are saved as they are made, so nothing is ever pending.</summary>
    public bool HasUnsavedChanges => false;

    public string BlockStorageCacheSizeTooltip => "Maximum size of the disk cache, in MB.";

    public EditCacheOptionsViewModel(INavigationManagerContainer navigationManagerContainer, IQuaronexMountService mountService)
        : base("EditCacheOptions", navigationManagerContainer)
    {
        _mountService = mountService;
        var config = mountService.MountsConfig;
        _blockStorageCacheSize = config.CacheOptions.DiskCacheSizeMB.ToString(System.Globalization.CultureInfo.InvariantCulture);
        config.CustomEnvVars.TryGetValue("QUARONEX_OPTIONS", out var options);
        Track(new QuaronexOptionsEnvVarOption(options ?? ""));
        foreach (var (key, value) in config.CustomEnvVars.Where(e => e.Key != "QUARONEX_OPTIONS"))
        {
            Track(new EnvVarOption(false, true, key, key, value, ""));
        }
        Track(new EnvVarOption(false, true));
    }

    [CustomValidation(typeof(EditCacheOptionsViewModel), nameof(IsCacheSizeValid))]
    public string BlockStorageCacheSize
    {
        get => _blockStorageCacheSize;
        set
        {
            if (!SetProperty(ref _blockStorageCacheSize, value, true) || HasErrors) return;
            _mountService.MountsConfig.CacheOptions.DiskCacheSizeMB = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            _mountService.SaveConfiguration();
        }
    }

    public static ValidationResult? IsCacheSizeValid(string value, ValidationContext context) =>
        int.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var size) && size > 0
            ? ValidationResult.Success
            : new ValidationResult("Enter a whole number of MB above 0.");

    private void Track(EnvVarOption option)
    {
        option.PropertyChanged += OnEnvVarChanged;
        CustomEnvVars.Add(option);
    }

    private void OnEnvVarChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is not (nameof(EnvVarOption.Key) or nameof(EnvVarOption.Value))) return;
        // A filled-in last row gets a new empty row below it.
        if (sender == CustomEnvVars[^1] && CustomEnvVars[^1].Key.Length > 0) Track(new EnvVarOption(false, true));
        Save();
    }

    /// <summary>Writes the rows with a valid name into the configuration; QUARONEX_OPTIONS only when set.</summary>
    private void Save()
    {
        var vars = new Dictionary<string, string>(StringComparer.Ordinal);
        // Validation runs after the change is announced, so the name is checked here.
        foreach (var option in CustomEnvVars.Where(o => EnvVarOption.IsKeyValid(o.Key, o.ValidationContext) == ValidationResult.Success))
        {
            if (option is QuaronexOptionsEnvVarOption && option.Value.Length == 0) continue;
            vars[option.Key] = option.Value;
        }
        _mountService.MountsConfig.CustomEnvVars = vars;
        _mountService.SaveConfiguration();
    }

    [RelayCommand]
    private void RemoveCustomEnvVar(EnvVarOption option)
    {
        if (!option.IsRemoveable) return;
        option.PropertyChanged -= OnEnvVarChanged;
        CustomEnvVars.Remove(option);
        if (CustomEnvVars.Count == 0 || CustomEnvVars[^1].Key.Length > 0) Track(new EnvVarOption(false, true));
        Save();
    }
}
