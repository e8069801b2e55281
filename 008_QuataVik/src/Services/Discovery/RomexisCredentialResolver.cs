/*
 * Declares records for Romexis SQL credential candidates, each with an optional server override,
 * plus a set pairing those candidates with warnings.
 */
using System.Security.Cryptography;
using Microsoft.Data.SqlClient;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Discovery;

internal sealed record RomexisCredentialCandidate(RomexisSqlCredential Credential, RomexisDatabaseServer? ServerOverride);

internal sealed record RomexisCredentialSet(
    IReadOnlyList<RomexisCredentialCandidate> Candidates,
    IReadOnlyList<string> Warnings);
