using System.Text;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.InternalAbstractions.Models;

namespace Telbenix.SystemData.InternalAbstractions
{
    /// <summary>
    /// Запуск внешних процессов с чтением их вывода
    /// </summary>
    public interface IProcessRunner
    {
        ProcessResultInfo RunProcess(ProcessRunArgs processRunArgs);
    }

    /// <summary>
    /// Сбор данных об установленных антивирусах
    /// </summary>
    public interface IAntivirusCollector
    {
        IEnumerable<IAntivirusInfo> CollectAntivirusInfo(bool serverLikeWork);
    }
}

namespace Telbenix.SystemData.InternalAbstractions.Models
{
    public class ProcessRunArgs
    {
        /// <summary>
        /// Executable to start
        /// </summary>
        public string Name { get; set; }

        public string Arguments { get; set; }

        /// <summary>
        /// Wait for the process with no time limit (e.g. a dialog that waits for the user)
        /// </summary>
        public bool WaitUntilEndNoTime { get; set; }

        /// <summary>
        /// Start elevated (Windows "runas"); the output is then not read
        /// </summary>
        public bool RunAsAdmin { get; set; }

        /// <summary>
        /// Null keeps the default encoding
        /// </summary>
        public Encoding StandardOutputEncoding { get; set; }
    }

    public class ProcessResultInfo
    {
        /// <summary>
        /// False when the process did not finish within the wait time and was killed
        /// </summary>
        public bool IsProcessEndWork { get; set; }

        /// <summary>
        /// Null when the process did not finish
        /// </summary>
        public int? ExitCode { get; set; }

        /// <summary>
        /// Standard output without the trailing line break
        /// </summary>
        public string Output { get; set; }

        public string ErrorOutput { get; set; }
    }

    /// <summary>
    /// Одна запись об антивирусе из WMI (AntiVirusProduct)
    /// </summary>
    internal class AntivirusRawData
    {
        public string DisplayName { get; set; }
        public string PathToSignedProductExe { get; set; }
        public string PathToSigneReportingExe { get; set; }
        public uint ProductState { get; set; }
        public DateTime? TimeStamp { get; set; }

        public override string ToString() =>
            $"{nameof(DisplayName)}={DisplayName}; {nameof(PathToSignedProductExe)}={PathToSignedProductExe}; " +
            $"{nameof(PathToSigneReportingExe)}={PathToSigneReportingExe}; {nameof(ProductState)}={ProductState}; {nameof(TimeStamp)}={TimeStamp}";
    }
}
