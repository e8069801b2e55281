namespace BelsaNia.Interfaces.SystemInfo
{
    /// <summary>
    /// The agent's version and its folders, in one service.
    /// </summary>
    public interface ICommonInfo : IAgentVersionInfo, IFolderInfo
    {
    }
}
