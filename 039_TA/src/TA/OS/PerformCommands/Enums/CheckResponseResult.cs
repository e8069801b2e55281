/*
 * Possible outcomes of checking a response: auth error, expired tariff, success.
 */
namespace TA.OS.PerformCommands.Enums
{
    internal enum CheckResponseResult
    {
        AuthError,
        TariffExpired,
        Success
    }
}
