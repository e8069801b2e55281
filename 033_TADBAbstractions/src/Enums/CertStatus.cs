/*
 * Certificate states with fixed int codes; zero, Normal, is the default.
 */
namespace TA.DB.Abstractions.Enums
{
    public enum CertStatus : int
    {
        Normal = 0,
        CryptoError = 1,
        PrivateKeyNotFound = 2,
        Expired = 3,
        TariffExpired = 4
    }
}
