using System.Diagnostics;

namespace obveLin.Services;

/// <summary>
/// Opens a link in the user's browser through the system's opener.
/// </summary>
public class UrlOpenerService : IUrlOpenerService
{
    public void OpenUrl(string url)
    {
        var opener = OperatingSystem.IsWindows() ? "explorer" : OperatingSystem.IsMacOS() ? "open" : "xdg-open";
        using var _ = Process.Start(new ProcessStartInfo(opener) { ArgumentList = { url }, UseShellExecute = false });
    }
}

/// <summary>
/// The system description an issue report carries.
/// </summary>
public class SystemInfoService : ISystemInfoService
{
    public Task<string> GetSystemInfoAsync()
    {
        return Task.Run(() => string.Join(Environment.NewLine,
            $"OS: {System.Runtime.InteropServices.RuntimeInformation.OSDescription}",
            $"Architecture: {System.Runtime.InteropServices.RuntimeInformation.OSArchitecture}",
            $"Runtime: {System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription}",
            $"Processors: {Environment.ProcessorCount}"));
    }
}
