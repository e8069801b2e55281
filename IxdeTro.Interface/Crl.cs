using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IxdeTro.Interface.Crl.Entities
{
    /// <summary>A CRL as downloaded: its source address, bytes and their hash.</summary>
    public class CrlData
    {
        public string Url { get; set; }
        public byte[] RawData { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>One revoked certificate of a CRL.</summary>
    public class X509CrlEntry
    {
        public string SerialNumber { get; set; }
        public DateTime RevocationDate { get; set; }
        /// <summary>CRL reason code (RFC 5280), null when the entry has none.</summary>
        public int? ReasonCode { get; set; }
    }

    /// <summary>A parsed certificate revocation list.</summary>
    public class X509Crl2
    {
        public byte[] RawData { get; set; }
        public int Version { get; set; }
        public string Type { get; set; }
        public string IssuerName { get; set; }
        public X500DistinguishedName IssuerDn { get; set; }
        public DateTime ThisUpdate { get; set; }
        public DateTime? NextUpdate { get; set; }
        public string SignatureAlgorithm { get; set; }
        public X509ExtensionCollection Extensions { get; set; } = new();
        /// <summary>Revoked entries by upper-case hex serial number.</summary>
        public Dictionary<string, X509CrlEntry> X509CrlEntries { get; set; } = new();
    }
}
