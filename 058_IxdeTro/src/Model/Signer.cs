/*
 * Pairs a signer certificate with the result of checking its signature. Disposing the Signer
 * disposes that certificate, so the Signer owns it.
 */
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Data.InternalAbstract;

namespace IxdeTro.Model;

internal class Signer : ISigner
{
    public Signer(X509Certificate2Tx signerCert, bool isValidSign)
    {
        SignerCert = signerCert;
        IsValidSign = isValidSign;
    }

    public X509Certificate2Tx SignerCert { get; }

    public bool IsValidSign { get; }

    public void Dispose()
    {
        SignerCert.Dispose();
    }
}
