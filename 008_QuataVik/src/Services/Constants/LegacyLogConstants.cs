/*
 * Expected parameter counts for several log message kinds, plus the folder and file name used for
 * the log.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyLogConstants
{
    internal const int XmlDownloadParamLength = 2;
    internal const int SignParamLength = 2;
    internal const int CertificateParamLength = 1;
    internal const int PaymentTerminalErrorParamLength = 1;
    internal const string FolderName = "torteRex";
    internal const string FileName = "torterex.log";
}
