/*
 * Holds a signer certificate and its signing date. Dispose releases the certificate and does
 * nothing when the certificate is null.
 */
using System;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;

namespace IxdeTro.Model;

internal class SignerInfo : ISignerInfo
{
    public SignerInfo(X509Certificate2Tx certificate, DateTime signDate)
    {
        Certificate = certificate;
        SignDate = signDate;
    }

    public X509Certificate2Tx Certificate { get; }

    public DateTime SignDate { get; }

    public void Dispose()
    {
        Certificate?.Dispose();
    }
}
