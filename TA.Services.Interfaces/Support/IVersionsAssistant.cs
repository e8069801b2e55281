using System.Collections.Generic;

namespace TA.Services.Interfaces.Support
{
    /// <summary>
    /// The agent's version folders beside the current one in its home folder.
    /// </summary>
    public interface IVersionsAssistant
    {
        bool ExistsOldLogs();
        string GetLatestOldVersionPathWithLogs();
        IEnumerable<string> GetAllVersionPaths();
    }

    /// <summary>
    /// Key/value data the agent keeps between runs.
    /// </summary>
    public interface ITempDataStorageAdapter
    {
        bool TryGetValue(string key, out string? value);
        bool CheckKeyExist(string key);
        void DeleteKey(string key);
        void AppendNewOneTimeAccessData(string key, string value);
    }
}
