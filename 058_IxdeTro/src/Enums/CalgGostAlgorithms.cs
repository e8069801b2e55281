namespace IxdeTro.Enums
{
    /// <summary>CryptoAPI ALG_IDs of the GOST 28147-89 cipher and its key export.</summary>
    internal enum CalgGostAlgorithms
    {
        CALG_G28147 = 0x661E,
        CALG_PRO_EXPORT = 0x661F
    }
}
