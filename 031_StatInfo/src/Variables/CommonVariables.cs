using System.IO;

namespace StatInfo.Variables;

public static class CommonVariables
{
    /// <summary>
    /// Путь к конфигурационному файлу статистики
    /// </summary>
    public static string StatInfoPath = Path.Combine(Helpers.FileSystem.ApplicationAssemblyPath.AssemblyDirectory,
        "statinfo.json");
}
