/*
 * Failure categories carried by AdobeReaderInstallException, with Other as the catch-all.
 */
namespace TA.SW.Abstractions.Enums.Adobe
{
    public enum AdobeReaderInstallErrorType
    {
        NoRightsToInstall,
        CanceledByUser,
        NoDiskSpace,
        NetworkError,
        ProxyError,
        ContentNotFound,
        Other
    }
}
