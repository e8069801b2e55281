/*
 * Sealed records pairing a SQL query target with a dumped table's columns, nullable row values and
 * truncation flag.
 */
namespace QuataVik.Services.Abstractions;

/// <summary>
/// Instance and Port are nullable, so either may be left out.
/// </summary>
public sealed record RomexisSqlQueryTarget(
    string Host,
    string? Instance,
    int? Port,
    string Database,
    RomexisSqlCredential Credential);

public sealed record RvgTableDump(
    string Table,
    IReadOnlyList<string> Columns,
    IReadOnlyList<IReadOnlyList<object?>> Rows,
    bool Truncated);
