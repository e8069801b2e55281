using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Discovery;

/// <summary>
/// Finds the image data root of a Romexis installation that keeps it in its SQL Server database:
/// reads the server settings in "sconfig/romexis_server.properties" under the install path, then
/// asks the database for server parameter 1, the stored data root.
/// </summary>
internal sealed class RomexisDataRootResolver : IRomexisDataRootResolver
{
    internal const string DataRootQuery = "SELECT param_value FROM RBA_Server_Param_S WHERE param_number = 1";
    private readonly IRomexisSqlClient _sqlClient;

    public RomexisDataRootResolver(IRomexisSqlClient sqlClient)
    {
        _sqlClient = sqlClient;
    }

    public async Task<RomexisDataRootResolution> ResolveAsync(string? installPath, CancellationToken cancellationToken = default)
    {
        var warnings = new List<string>();
        if (string.IsNullOrWhiteSpace(installPath))
        {
            return new RomexisDataRootResolution(null, null, "No Romexis install path is known.", warnings);
        }

        var configPath = Path.Combine(installPath, RomexisServerConfig.ConfigFolderName, RomexisServerConfig.ConfigFileName);
        if (!File.Exists(configPath))
        {
            return new RomexisDataRootResolution(null, null, "The Romexis server settings file was not found: " + configPath, warnings);
        }

        var text = await File.ReadAllTextAsync(configPath, cancellationToken).ConfigureAwait(false);
        if (!RomexisServerConfig.TryParse(text, out var config) || config is null)
        {
            return new RomexisDataRootResolution(null, null, "The Romexis server settings could not be read.", warnings);
        }

        if (!config.IsSupportedServerDb || config.Server is null)
        {
            return new RomexisDataRootResolution(null, config.Url, "The Romexis database is not a SQL Server database this app can query.", warnings);
        }

        var credential = string.IsNullOrWhiteSpace(config.UserName)
            ? new RomexisSqlCredential(RomexisSqlCredentialKind.WindowsAuthentication, null, null, "Windows account")
            : new RomexisSqlCredential(RomexisSqlCredentialKind.SqlLogin, config.UserName, config.Password, "settings file login");
        var server = config.Server;
        var target = new RomexisSqlQueryTarget(server.Host, server.Instance, server.Port, server.Database ?? "romexis_db", credential);
        try
        {
            var dataRoot = await _sqlClient.RunScalarAsync(target, DataRootQuery, cancellationToken).ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(dataRoot)
                ? new RomexisDataRootResolution(null, config.Url, "The Romexis database holds no data root.", warnings)
                : new RomexisDataRootResolution(dataRoot.Trim(), config.Url, string.Empty, warnings);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            warnings.Add(ex.Message);
            return new RomexisDataRootResolution(null, config.Url, "The Romexis database could not be queried.", warnings);
        }
    }
}
