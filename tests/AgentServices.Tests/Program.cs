namespace AgentServices.Tests;

/// <summary>
/// Run as a program, prints what the agent reads from its command line (see AgentJobsTests).
/// </summary>
public static class Program
{
    public static void Main() => Console.WriteLine($"{TA.Services.AgentActualVersion.Version} {TA.Services.AgentActualVersion.ProtocolVersion}");
}
