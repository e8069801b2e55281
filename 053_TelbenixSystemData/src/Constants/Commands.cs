namespace Telbenix.SystemData.Constants
{
    /// <summary>
    /// wmic query of the Security Center antivirus list; {0} is the Security Center version suffix ("" or "2").
    /// Answers key=value lines.
    /// </summary>
    internal static class WmicCommands
    {
        internal const string GetAntivirusCommonCommand = @"/Namespace:\\root\SecurityCenter{0} Path AntiVirusProduct Get * /value";
    }

    /// <summary>
    /// The same query through PowerShell; answers "key : value" lines.
    /// </summary>
    internal static class PsCommands
    {
        internal const string GetAntivirusCommonCommand = "-ExecutionPolicy Restricted -Command \"Get-CimInstance -Namespace root/SecurityCenter{0} -ClassName AntiVirusProduct | Format-List\"";
    }
}
