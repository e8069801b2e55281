using System;
using System.Linq;

namespace TA.Ui.Common.Support;

/// <summary>
/// Switches read from the program's command line.
/// </summary>
public static class ConsoleArgs
{
    /// <summary>
    /// Shows the tray item that lists the windows for a developer preview.
    /// </summary>
    public static bool EnableTestWindows { get; set; } = Has("EnableTestWindows");

    private static bool Has(string name)
    {
        return Environment.GetCommandLineArgs().Skip(1)
            .Any(a => a.TrimStart('-', '/').Equals(name, StringComparison.OrdinalIgnoreCase));
    }
}
