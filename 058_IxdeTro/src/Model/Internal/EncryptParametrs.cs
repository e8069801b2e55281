namespace IxdeTro.Model.Internal;

/// <summary>
/// Параметры для шифрования
/// </summary>
internal class EncryptParametrs
{
    /// <summary>
    /// Ключ соглашения
    /// </summary>
    public byte[] EfemerKey { get; set; }

    /// <summary>
    /// Ключ сессии
    /// </summary>
    public byte[] SessionKey { get; set; }

    /// <summary>
    /// Вектор инициализации
    /// </summary>
    public byte[] IntiVector { get; set; }
}
