using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatInfo.Variables;

namespace StatInfo.Models.MethodStatistics;

/// <summary>
/// The method statistics, kept in statinfo.json beside the program so that they outlive a restart.
/// </summary>
public class MethodStatistics : ConcurrentDictionary<string, Dictionary<MethodCallResultType, IMethodInfo>>, IMethodStatistics, IStatisticsSaver
{
    private readonly object _fileLock = new object();

    private class StoredStatistics
    {
        public DateTime LastCheckDateTime { get; set; }
        public List<MethodInfo> Methods { get; set; } = new List<MethodInfo>();
    }

    public MethodStatistics()
    {
        LastCheckDateTime = DateTime.Now;
        if (!File.Exists(CommonVariables.StatInfoPath))
        {
            return;
        }

        var stored = JsonSerializer.Deserialize<StoredStatistics>(File.ReadAllText(CommonVariables.StatInfoPath));
        LastCheckDateTime = stored.LastCheckDateTime;
        foreach (var method in stored.Methods)
        {
            GetOrAdd(method.Name, _ => new Dictionary<MethodCallResultType, IMethodInfo>())[method.CallResultType] = method;
        }
    }

    public DateTime LastCheckDateTime { get; set; }

    public void SaveMethodStatistics()
    {
        lock (_fileLock)
        {
            var stored = new StoredStatistics
            {
                LastCheckDateTime = LastCheckDateTime,
                Methods = Values.SelectMany(q => q.Values).Cast<MethodInfo>().ToList()
            };
            File.WriteAllText(CommonVariables.StatInfoPath, JsonSerializer.Serialize(stored));
        }
    }
}
