/*
 * Provides certificate checks: matching an X509Certificate2 against a search parameter, and
 * validating a wrapped certificate before use.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.Extensions
{
    internal static class X509Certificate2Extensions
    {
        /// <summary>
        /// Only thumbprint and serial-number searches are supported, compared case-insensitively,
        /// and any other search type matches nothing. For example, thumbprint "ab12" matches search
        /// data "AB12".
        /// </summary>
        public static bool IsEqualToCertFindParam(this X509Certificate2 x509Cert, ICertFindParam certFindParam)
        {
            switch (certFindParam.TypeToSearchBy)
            {
                case CertParams.Thumbprint:
                    return x509Cert.Thumbprint != null && x509Cert.Thumbprint.Equals(certFindParam.DataToSearch,
                        StringComparison.InvariantCultureIgnoreCase);
                case CertParams.SerialNumber:
                    return x509Cert.SerialNumber != null && x509Cert.SerialNumber.Equals(certFindParam.DataToSearch,
                        StringComparison.InvariantCultureIgnoreCase);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks for null, then disposal, then an invalid handle, and throws a logged exception
        /// naming certObjectName at the first failure. It never returns false.
        /// </summary>
        public static bool CheckCertificate(this X509Certificate2Tx certificate, string certObjectName,
            ICryptoLoggerAdapter logger)
        {
            if (certificate == null)
                throw new TxArgumentException(certObjectName + " == null").LogException(logger);

            if (certificate.IsDisposed)
                throw new TxArgumentException(certObjectName + " освобожден").LogException(logger);


            if (certificate.InnerHandle.IsInvalid)
                throw new HandleInvalidException(certObjectName).LogException(logger);

            return true;
        }
    }
}
