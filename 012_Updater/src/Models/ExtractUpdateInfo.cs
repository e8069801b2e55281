using Updater.Interfaces;

namespace Updater.Models
{
    public class ExtractUpdateInfo : IExtractUpdateInfo
    {
        public string PathToNewVersionDir { get; set; }
        public string PathToExecuteFile { get; set; }
        public string[] ExecArguments { get; set; }
    }
}
