/*
 * Declares running one SQL query against a target and returning a scalar string that may be null.
 */
namespace QuataVik.Services.Abstractions;

public interface IRomexisSqlClient
{
    Task<string?> RunScalarAsync(RomexisSqlQueryTarget target, string query, CancellationToken cancellationToken = default);
}
