using IxdeTro.Interface.Enums;

namespace IxdeTro.CryptoProviders
{
    /// <summary>Storage kind of the token readers among the provider's storages.</summary>
    internal static class StorageType
    {
        public const int Readers = CspStorageTypes.Token;
    }
}
