namespace Telbenix.SystemData.Abstractions.Support
{
    public interface IVersionInfo
    {
        string FullVersion { get; }
        string Major { get; }
        string Minor { get; }
        string Build { get; }
    }
}
