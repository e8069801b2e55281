/*
 * Declares a described database source that lists table names and reads one named table as an
 * RvgTableDump, capped at maxRows rows.
 */
namespace QuataVik.Services.Abstractions;

public interface IRvgDatabaseDumpSource
{
    string Description { get; }
    Task<IReadOnlyList<string>> ListTablesAsync(CancellationToken cancellationToken = default);
    Task<RvgTableDump> ReadTableAsync(string table, int maxRows, CancellationToken cancellationToken = default);
}
