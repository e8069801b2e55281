/*
 * Holds a license's timestamps and type, read from JSON under snake_case names, and raises change
 * notifications when they are set. Its derived flags read the DataErrors collection: Installed
 * turns false as soon as any error wraps a NoLicenseException, and Valid holds only while the
 * collection is empty. GetExpiryStatus measures ExpiryTime against the local clock and turns the
 * gap into a LicenseExpiryStatus.
 */
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using obveLin.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;

namespace obveLin.Models;

public partial class License : ObservableValidator
{
    private string _type = string.Empty;


    [ObservableProperty]
    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new();

    [JsonPropertyName("generation_time")]
    public DateTime CreationTime { get => _creationTime; set => SetProperty(ref _creationTime, value); }
    [JsonPropertyName("expiry_time")]
    public DateTime ExpiryTime { get => _expiryTime; set => SetProperty(ref _expiryTime, value); }
    [JsonPropertyName("trial_expiry_time")]
    public DateTime TrialExpirationTime { get => _trialExpirationTime; set => SetProperty(ref _trialExpirationTime, value); }
    [JsonPropertyName("license_type")]
    public String Type {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    public bool Installed => !DataErrors.Any(e => e.SourceException is NoLicenseException);
    public bool Valid => DataErrors.Count == 0;
    /// <summary>
    /// Compared with local DateTime.Now, so expiry times are treated as local time.
    /// </summary>
    public bool IsActive => DateTime.Now < ExpiryTime;
    public bool IsTrialActive => DateTime.Now < TrialExpirationTime;

    public LicenseExpiryStatus GetExpiryStatus()
    {
        if (!IsActive)
        {
            return LicenseExpiryStatus.EXPIRED;
        }
        // Partial days round up: an expiry 1.2 days away gives 2. Any expiry at or before now
        // gives the shared EXPIRED instance with 0 days.
        return new LicenseExpiryStatus((int)Math.Ceiling((ExpiryTime - DateTime.Now).TotalDays));
    }

    private DateTime _creationTime;
    private DateTime _expiryTime;
    private DateTime _trialExpirationTime;
}
