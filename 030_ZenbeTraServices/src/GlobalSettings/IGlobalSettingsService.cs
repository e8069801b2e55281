namespace ZenbeTra.Services.GlobalSettings;

/// <summary>
/// Settings of the installation, kept encrypted outside the database (the database key among
/// them). Reading a key that was never set throws StorageKeyNotFoundException.
/// </summary>
public interface IGlobalSettingsService
{
    string GetString(string key);

    void SetString(string key, string value);

    int GetInt(string key);

    void SetInt(string key, int value);

    /// <summary>A setting kept per user (key under the user's id).</summary>
    string GetStringForUser(int userId, string key);

    void RemoveKey(string key);
}
