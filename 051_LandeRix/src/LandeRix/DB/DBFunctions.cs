using Newtonsoft.Json;
using LandeRix.Models;

namespace LandeRix.DB;

/// <summary>
/// A string (LED controller) the user saved, as kept in stringsettings.json.
/// </summary>
public class SavedStringInfo
{
    public string Name { get; set; }
    public string MacAddress { get; set; }
    public string IPAddress { get; set; }
}

/// <summary>
/// The app's files in the data folder: the saved strings and the initialization log.
/// </summary>
public static class DBFunctions
{
    private static readonly object _logLock = new object();

    public static string DataPath(string fileName) => Path.Combine(AppSettings.GetAppSettings().DataFolder, fileName);

    public static List<SavedStringInfo> SavedStringInfos
    {
        get
        {
            string path = DataPath(Enums.FileNames.StringSettings);
            if (!File.Exists(path)) return new List<SavedStringInfo>();
            return JsonConvert.DeserializeObject<List<SavedStringInfo>>(File.ReadAllText(path)) ?? new List<SavedStringInfo>();
        }
    }

    public static void AddInitializationLogEntry(string source, string text)
    {
        lock (_logLock)
            File.AppendAllText(DataPath(Enums.FileNames.InitializationLog), $"{DateTime.UtcNow:O} {source}: {text}{Environment.NewLine}");
    }
}

public static class ErrorLog
{
    private static readonly object _logLock = new object();

    public static void AddErrorLogEntry(string source, string message)
    {
        lock (_logLock)
            File.AppendAllText(DBFunctions.DataPath(Enums.FileNames.ErrorLog), $"{DateTime.UtcNow:O} {source}: {message}{Environment.NewLine}");
    }
}
