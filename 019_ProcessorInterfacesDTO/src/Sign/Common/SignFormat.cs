namespace Processor.Interfaces.DTO.Sign.Common;

/// <summary>
/// Signature format of a request, written by member name; Ds is a plain PKCS#7 signature.
/// </summary>
public enum SignFormat
{
    Cades_Bes,
    Cades_T,
    Ds
}
