using System.Text;
using ZenbeTra.Services.Cryptography;

namespace ZenbeTra.Services.GlobalSettings;

/// <summary>
/// Typed, encrypted settings over a store of raw values (files, registry) that the subclass gives.
/// Keys may hold '/' to group values, e.g. "12/ElasticUserGuid".
/// </summary>
public abstract class BaseGlobalSettingsService : IGlobalSettingsService
{
    private readonly ICryptographyService _cryptographyService;

    protected BaseGlobalSettingsService(ICryptographyService cryptographyService)
    {
        _cryptographyService = cryptographyService;
    }

    protected abstract byte[] GetValue(string key);

    protected abstract void SetValue(string key, byte[] value);

    protected abstract void RemoveValue(string key);

    protected abstract void ClearSettings();

    public string GetString(string key) => Encoding.UTF8.GetString(_cryptographyService.Decrypt(GetValue(key)));

    public void SetString(string key, string value) => SetValue(key, _cryptographyService.Encrypt(Encoding.UTF8.GetBytes(value)));

    public int GetInt(string key) => BitConverter.ToInt32(_cryptographyService.Decrypt(GetValue(key)));

    public void SetInt(string key, int value) => SetValue(key, _cryptographyService.Encrypt(BitConverter.GetBytes(value)));

    public string GetStringForUser(int userId, string key) => GetString($"{userId}/{key}");

    public void RemoveKey(string key) => RemoveValue(key);
}
