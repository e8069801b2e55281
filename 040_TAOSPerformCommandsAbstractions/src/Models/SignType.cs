namespace TA.OS.PerformCommands.Abstractions.Models;

/// <summary>
/// Selects the signing operation for an image. JSON carries the names, so renaming a member breaks
/// the contract.
/// </summary>
public enum SignType
{
    SignImage = 0,

    // Подпись хэша.
    SignHash = 1,

    // Формирование подписи на XML (Enveloped)
    SignXml = 2,

    // Формирование подписи на XML (SOAP)
    SignSoap = 3,

    // Открепленная подпись.
    SignAttached = 4,

    SignHashSignature = 5,

    SignSignature =6 ,

    // Подпись для XADES формата.
    SignXades = 7
}
