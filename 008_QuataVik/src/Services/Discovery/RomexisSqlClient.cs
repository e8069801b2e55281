/*
 * Runs one read-only scalar query against a SQL Server target and returns the value as
 * invariant-culture text, or null for no value. RunScalarAsync first checks the query with
 * RequireSelect. It then builds an unpooled connection string from the target and credential,
 * opens the connection and runs the command, with five-second limits. Cancellation requested by
 * the caller propagates unchanged. Every other failure becomes a RomexisSqlException whose message
 * has line breaks removed and the password masked by Redact.
 */
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.SqlClient;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Discovery;

internal sealed class RomexisSqlException : Exception
{
    public RomexisSqlException(string message) : base(message)
    {
    }
}

internal sealed class RomexisSqlClient : IRomexisSqlClient
{
    /// <summary>
    /// Used for both the connect and the command timeout.
    /// </summary>
    private const int TimeoutSeconds = 5;

    public async Task<string?> RunScalarAsync(
        RomexisSqlQueryTarget target,
        string query,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(target);
        var statement = RequireSelect(query);
        var credential = target.Credential;
        // Rejected before any connection attempt, on platforms other than Windows.
        if (credential.Kind == RomexisSqlCredentialKind.WindowsAuthentication &&
            !OperatingSystem.IsWindows())
        {
            throw new RomexisSqlException(
                "Windows Authentication is available only on Windows.");
        }
        // Integrated security is on only for Windows Authentication; a null database leaves
        // InitialCatalog empty.
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = DataSource(target),
            ConnectTimeout = TimeoutSeconds,
            CommandTimeout = TimeoutSeconds,
            Pooling = false,
            Encrypt = SqlConnectionEncryptOption.Optional,
            IntegratedSecurity =
                credential.Kind == RomexisSqlCredentialKind.WindowsAuthentication,
            InitialCatalog = target.Database ?? string.Empty
        };
        // A user name and password are set only for SQL logins; null parts become empty strings.
        if (credential.Kind == RomexisSqlCredentialKind.SqlLogin)
        {
            builder.UserID = credential.UserName ?? string.Empty;
            builder.Password = credential.Password ?? string.Empty;
        }
        try
        {
            await using var connection =
                new SqlConnection(builder.ConnectionString);
            await connection
                .OpenAsync(cancellationToken)
                .ConfigureAwait(false);
            await using var command =
                new SqlCommand(statement, connection);
            command.CommandTimeout = TimeoutSeconds;
            var value = await command
                .ExecuteScalarAsync(cancellationToken)
                .ConfigureAwait(false);
            // Both a missing row and a SQL NULL map to null.
            return value is null or DBNull
                ? null
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        catch (OperationCanceledException) when (
            cancellationToken.IsCancellationRequested)
        {
            // Rethrown only when the caller's token was cancelled; other cancellations fall
            // through and are wrapped.
            throw;
        }
        catch (Exception exception)
        {
            throw new RomexisSqlException(Redact(exception.Message, credential));
        }
    }

    /// <summary>
    /// Accepts text that starts with SELECT and has at most one ';', which must be the last
    /// character. "SELECT 1;" passes and is returned with its ';'. "SELECT 1; SELECT 2" is
    /// rejected, as is any ';' inside a string literal.
    /// </summary>
    private static string RequireSelect(string query)
    {
        var trimmed = (query ?? string.Empty).Trim();
        if (!trimmed.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException(
                "Only a SELECT statement may be executed.",
                nameof(query));
        var withoutTerminator = trimmed.EndsWith(";", StringComparison.Ordinal)
            ? trimmed[..^1]
            : trimmed;
        if (withoutTerminator.Contains(';', StringComparison.Ordinal) ||
            withoutTerminator.Length == 0)
            throw new ArgumentException(
                "Only a single statement may be executed.",
                nameof(query));
        return trimmed;
    }

    /// <summary>
    /// A port takes precedence over an instance name. Host "db01" with port 1433 gives "db01,1433";
    /// with no port and instance "INST", it gives "db01\INST".
    /// </summary>
    private static string DataSource(RomexisSqlQueryTarget target)
    {
        var host = target.Host.Trim();
        if (target.Port is { } port)
        {
            return host + "," +
                   port.ToString(CultureInfo.InvariantCulture);
        }
        return string.IsNullOrWhiteSpace(target.Instance)
            ? host
            : host + "\\" + target.Instance.Trim();
    }

    /// <summary>
    /// Flattens line breaks, replaces every occurrence of a non-empty password with "***", and
    /// prefixes the credential's description. An empty message becomes "&lt;description&gt;
    /// failed".
    /// </summary>
    private static string Redact(
        string message,
        RomexisSqlCredential credential)
    {
        var sanitized = message.Replace('\r', ' ')
            .Replace('\n', ' ')
            .Trim();
        foreach (var secret in new[] { credential.Password })
        {
            if (!string.IsNullOrEmpty(secret))
            {
                sanitized = sanitized.Replace(
                    secret,
                    "***",
                    StringComparison.Ordinal);
            }
        }
        return string.IsNullOrWhiteSpace(sanitized)
            ? credential.Description + " failed"
            : credential.Description + ": " + sanitized;
    }
}
