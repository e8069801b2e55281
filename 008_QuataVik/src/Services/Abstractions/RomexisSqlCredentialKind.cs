/*
 * Chooses between integrated Windows authentication and a SQL login for a database connection.
 */
namespace QuataVik.Services.Abstractions;

public enum RomexisSqlCredentialKind
{
    WindowsAuthentication,
    SqlLogin
}
