/*
 * Accepts a certificate only when it carries token info.
 */
using IxdeTro.Interface;
using IxdeTro.Interface.Data.InternalAbstract;

namespace TA.IxdeTro.Integration.Support.IxdeTroValidators
{
    public class CertContainsTokenValidator : IX509CertificateTx2Validator
    {
        public bool TryValidate(X509Certificate2Tx certificate, out string error)
        {
            // The error is empty even when validation fails.
            error = "";
            return certificate.TokenInfo != null;
        }
    }
}
