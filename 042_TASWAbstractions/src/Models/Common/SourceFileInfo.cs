namespace TA.SW.Abstractions.Models.Common
{
    public class SourceFileInfo
    {
        public SourceFileInfo(string id, bool isRestart)
        {
            Id = id;
            IsRestart = isRestart;
        }

        public string Id { get; }
        public bool IsRestart { get; }
    }
}
