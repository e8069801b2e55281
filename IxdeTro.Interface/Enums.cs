namespace IxdeTro.Interface.Enums
{
    /// <summary>Kind of crypto provider; the number is the provider type where one exists.</summary>
    public enum CspType
    {
        Undefined = -1,
        Unknown = -2,
        Default = 0,
        VipNet_GostR3410_2001 = 2,
        Type_4 = 4,
        TxCspType = 5,
        TxCsp = 5,
        CryptoServerCsp = 6,
        CryptoPro_GostR3410_2001 = 75,
        GOST_R3410_2001_CryptoPro = 75,
        CryptoPro = 75,
        CRYPTOPRO_CSP = 75,
        CryptoPro_GostR3410_2001_ProFile = 76,
        VipNet_GostR3410_2012_256 = 77,
        VipNet_GostR3410_2012_512 = 78,
        CryptoPro_GostR3410_2012_256 = 80,
        CryptoProRgsGost2012256 = 80,
        GOSTR3410_2012_256 = 80,
        Gost_R_3411_2012_256 = 80,
        CryptoPro_GostR3410_2012_512 = 81
    }

    /// <summary>
    /// Encryption algorithm of PKCS#7 messages; a token's supported set combines them (the GOST values are
    /// the native <c>CryptAlgorithmFlags</c> bits it is cast from). The ciphers stand under two names each:
    /// GOST 28147-89 (Gost2001, the default Tx1), Magma (Gost2012_256, K1) and Kuznyechik (Gost2012_512, K2),
    /// as 045 reads a token's set (Magma, Kuznechick) and converts the algorithm the helper finds in a message.
    /// </summary>
    [System.Flags]
    public enum CryptAlgorithm
    {
        Unknown = 0,
        Gost2001 = 0x1,
        Gost2012_256 = 0x2,
        Gost2012_512 = 0x4,
        Tx1 = Gost2001,
        GostCryptoPro2015 = 0x10,
        GOST_R_3411_2012256 = Gost2001,
        GOST_R_3411_2012256_K1 = Gost2012_256,
        GOST_R_3411_2012256_K2 = Gost2012_512,
        Convert = 0x100
    }

    /// <summary>
    /// Encoding of an encrypted message: BER, streamed block by block (CryptMsgOpenToEncode/Update), or
    /// DER, the whole message at once (CryptEncryptMessage). The older names that callers still pass
    /// (the interface's default, which the helper's default BerEncoding matches, 045's client encodings,
    /// the trial round trip) stand for one of the two.
    /// </summary>
    public enum CryptType
    {
        BerEncoding = 0,
        DerEncoding = 1,
        Simple = BerEncoding,
        Base64 = BerEncoding,
        Base16 = DerEncoding
    }

    /// <summary>Key algorithm of a certificate.</summary>
    public enum CertType
    {
        Unknown = 0,
        Gostr2001 = 1,
        Gostr2012_256 = 2,
        Cert2012_256 = 2,
        Gostr2012_512 = 3,
        Cert2012_512 = 3
    }

    /// <summary>Hash algorithms.</summary>
    public enum HashAlgorithm
    {
        GostR3411_94 = 0,
        Gost3411_1994 = 0,
        Gost_34_11_2010 = 0,
        GostR3411_2012_256 = 1,
        Gost3411_2012_256 = 1,
        GOST_R3411_2012_256 = 1,
        Gost_R3411_12_256 = 1,
        Stribog_256 = 1,
        GostR3411_2012_512 = 2,
        Gost3411_2012_512 = 2,
        GOST_R3411_2012_512 = 2,
        Gost_R3411_12_512 = 2,
        Stribog_512 = 2
    }

    /// <summary>CryptoAPI algorithm identifiers of the hash algorithms.</summary>
    public enum HashAlgId
    {
        CALG_GR3411 = 0x801E,
        CALG_GR3411_2012_256 = 0x8021,
        CALG_GR3411_2012_512 = 0x8022
    }

    /// <summary>What a certificate search value means.</summary>
    public enum CertParams
    {
        Thumbprint = 0,
        Thumb = 0,
        FindByThumbprint = 0,
        SerialNumber = 1,
        Base64Str = 2
    }
}
