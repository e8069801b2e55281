namespace IxdeTro.Interface.Data.InternalAbstract
{
    /// <summary>How the token's storage is formatted.</summary>
    public enum TokenFormatType
    {
        Unknown = 0,
        Pkcs11 = 1,
        CryptoPro = 2
    }
}
