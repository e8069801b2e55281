/*
 * Gets an id from the home directory as SourceFileInfo, or from the version directory as a string.
 */
using TA.SW.Abstractions.Models.Common;

namespace TA.SW.Abstractions.Services.Common
{
    public interface IIdSourceFileWorker
    {
        SourceFileInfo GetActualIdFromHomeDir();
        string GetActualIdFromVersionDir();
    }
}
