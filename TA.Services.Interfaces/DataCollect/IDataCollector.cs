using System.IO;
using System.Threading.Tasks;

namespace TA.Services.Interfaces.DataCollect
{
    /// <summary>
    /// Builds the diagnostic archive from every registered specific collector.
    /// </summary>
    public interface IDataCollector
    {
        /// <summary>
        /// Returns the full path of the archive written into outputDirPath.
        /// </summary>
        Task<string> Collect(string outputDirPath, bool excludeRequestTraceLogs);
    }

    /// <summary>
    /// One part of the diagnostic archive: a stream saved as OutputDirName/OutputFileName, or null
    /// when nothing was collected.
    /// </summary>
    public interface ISpecificDataCollector
    {
        bool NeedCollect { get; }
        string OutputDirName { get; }
        string OutputFileName { get; }
        Task<Stream?> TryCollect();
    }

    /// <summary>
    /// A collector of logs that is told before collecting whether request traces go in.
    /// </summary>
    public interface ILogParamDataCollector : ISpecificDataCollector
    {
        void InitAdditionalParam(bool includeRequestTraceLogs);
    }

    public interface ICommonTerminalCollector
    {
        Task<string> GetTerminalAgentInstallPath();
    }
}
