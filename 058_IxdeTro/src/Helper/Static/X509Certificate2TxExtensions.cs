using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Model;
using NativeLibs.Interfaces.CommonObject.CommonStructure;

namespace IxdeTro.Helper.Static;

/// <summary>Native data of the library's own certificates, reached through the public type.</summary>
internal static class X509Certificate2TxExtensions
{
    public static CERT_CONTEXT GetCertContext(this X509Certificate2Tx certificate) =>
        ((X509CertificateTx)certificate).GetCertContext();

    public static CERT_INFO GetCertInfo(this X509Certificate2Tx certificate) =>
        ((X509CertificateTx)certificate).GetCertInfo();
}
