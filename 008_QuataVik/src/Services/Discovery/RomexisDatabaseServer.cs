namespace QuataVik.Services.Discovery;

/// <summary>SQL Server named by a Romexis configuration.</summary>
internal sealed record RomexisDatabaseServer(string Host, string? Instance, int? Port, string? Database);
