/*
 * Parameterless actions that each open one fixed help page; proxy setup also has a separate error
 * variant.
 */
namespace TA.SW.Abstractions.Services.Support
{
    public interface ISwExplorer
    {
        void OpenSetupWorkplaceUrl();
        void OpenAutoImportFilesInOnlineSprinterUrl();
        void OpenAutoSignDocsUrl();
        void OpenSetupProxyServerUrl();
        void OpenSetupProxyServerUrlError();
    }
}
