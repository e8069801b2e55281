using IxdeTro.Interface.Support;

namespace IxdeTro.Model.Internal;

/// <summary>
/// Результат проверки лицензии
/// </summary>
internal class LicenseValidationResult : ILicenseValidationResult
{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="isValid">Состояние лицензии</param>
    public LicenseValidationResult(bool isValid)
    {
        // A result made with this constructor alone has a null Key.
        IsValid = isValid;
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="isValid">Состояние лицензии</param>
    /// <param name="key">Ключ лицензии</param>
    public LicenseValidationResult(bool isValid, string key) : this(isValid)
    {
        Key = key;
    }

    /// <summary>
    /// Состояние лицензии
    /// </summary>
    public bool IsValid { get; }

    /// <summary>
    /// Ключ лицензии
    /// </summary>
    public string Key { get; }
}
