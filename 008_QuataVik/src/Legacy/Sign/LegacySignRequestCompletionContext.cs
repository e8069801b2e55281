namespace QuataVik.Legacy.Sign;

/// <summary>
/// Holds everything needed to save one signed request and, optionally, the user's signature
/// settings.
/// </summary>
internal sealed class LegacySignRequestCompletionContext
{
    public required System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; init; }

    public required SignProcessInfo SignProcInfo { get; init; }

    public required SignatureRequest SignRequestItem { get; init; }

    public required object[] ParamData { get; init; }

    public required bool SaveSignatureSettings { get; init; }

    public required byte[] OutputData { get; init; }

    /// <summary>
    /// Returns the id assigned by the store to the saved document or contract.
    /// </summary>
    public required Func<byte[], Task<(bool Success, Guid NewId)>> SaveAsync { get; init; }

    public required Func<System.Security.Cryptography.X509Certificates.X509Certificate2, SignProcessInfo, Guid, Task<bool>> SaveSettingsAsync { get; init; }
}
