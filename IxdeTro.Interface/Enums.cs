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
    /// the native <c>CryptAlgorithmFlags</c> bits it is cast from).
    /// </summary>
    [System.Flags]
    public enum CryptAlgorithm
    {
        Unknown = 0,
        Gost2001 = 0x1,
        Gost2012_256 = 0x2,
        Gost2012_512 = 0x4,
        Tx1 = 0x8,
        GostCryptoPro2015 = 0x10,
        GOST_R_3411_2012256 = 0x20,
        GOST_R_3411_2012256_K1 = 0x40,
        GOST_R_3411_2012256_K2 = 0x80,
        Convert = 0x100
    }

    /// <summary>Encoding of encrypted output.</summary>
    public enum CryptType
    {
        Simple = 0,
        Base64 = 1,
        Base16 = 2,
        DerEncoding = 3,
        BerEncoding = 4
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
