using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;

namespace StatInfo.Models.MethodStatistics;

public class MethodInfo : IMethodInfo
{
    public string Name { get; set; }
    public MethodCallResultType CallResultType { get; set; }
    public ulong CallCount { get; set; }
    public ulong AvgTimeMs { get; set; }
}
