/*
 * The outcome of installation, where a demo-license install is still distinct from Success.
 */
namespace TA.SW.Abstractions.Enums.Crypto
{
    public enum CryptoProviderInstallationResult
    {
        Success,
        InstalledWithDemoLicense,
        NotSupported
    }
}
