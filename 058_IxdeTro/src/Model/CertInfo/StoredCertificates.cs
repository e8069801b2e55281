/*
 * Wraps a list of certificate info objects that starts empty, so callers can add to it without a
 * null check.
 */
using System.Collections.Generic;
using IxdeTro.Interface.Support.CertInfo;

namespace IxdeTro.Model.CertInfo
{
    internal class StoredCertificates : IStoredCertificates
    {
        public List<ICertInfo> Certificates { get; set; }

        public StoredCertificates()
        {
            Certificates = [];
        }
    }
}
