/*
 * Fetches and parses certificate revocation lists. It reads CRL distribution-point URLs out of a
 * certificate, downloads from the first URL that succeeds, and tags those bytes with a Base64 MD5
 * digest and their source URL. It then parses the bytes into an X509Crl2 that can be searched by
 * serial number. Downloading and parsing go through the injected ICrlDownloader and ICrlParser.
 * Failures are logged and returned as null rather than thrown, so every caller must check for
 * null. The expected order of calls is GetCrlUrlsByCertificate, GetCrlRawDataByUrls, GetCrlByBin,
 * then IsCertificateInCrl.
 */
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crl.Entities;
using IxdeTro.InternalInterfaces.Crl;

namespace IxdeTro.CryptoProviders.Crl
{
    internal class TxCrlManager : ITxCrlManager
    {
        /// <summary>
        /// Well-known object identifier of the X.509 CRL Distribution Points extension, compared
        /// against each certificate extension's OID.
        /// </summary>
        private const string CertCrlExtension = "2.5.29.31";
        private readonly ICrlDownloader _downloader;
        private readonly ICrlParser _parser;
        private readonly ICryptoLoggerAdapter _logger;

        public TxCrlManager(ICrlDownloader downloader, ICrlParser parser, ICryptoLoggerAdapter logger)
        {
            _downloader = downloader;
            _parser = parser;
            _logger = logger;
        }

        /// <summary>
        /// Tries the URLs in order and returns on the first successful download, so later URLs are
        /// never fetched. A failing URL is logged as a warning and the next one is tried; the
        /// result is null when every URL fails or the sequence is empty.
        /// </summary>
        public CrlData GetCrlRawDataByUrls(IEnumerable<string> urls)
        {
            foreach (string url in urls)
            {
                try
                {
                    var rawData = _downloader.CrlDownload(url);

                    string hash = ComputeCrlHash(rawData);
                    return new CrlData { RawData = rawData, Hash = hash, Url = url };
                }
                catch (Exception ex)
                {
                    _logger.LogWarning($"Ошибка при получении CRL: {ex}");
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null instead of throwing when the parser rejects the bytes, so a caller cannot
        /// tell a bad CRL from any other parse failure except through the log.
        /// </summary>
        public X509Crl2 GetCrlByBin(byte[] crlData)
        {
            try
            {
                return _parser.Parse(crlData);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Ошибка при обработке данных CRL: {ex}");
                return null;
            }
        }

        /// <summary>
        /// A certificate counts as revoked only when its serial number is a key in the CRL entries
        /// and that entry's revocation date is not later than the current local time. A null
        /// certificate or a null serial number gives false.
        /// </summary>
        public static bool IsCertificateInCrl(X509Certificate2 cert, X509Crl2 crl)
        {
            return cert != null &&
                   cert.SerialNumber != null &&
                   crl.X509CrlEntries.TryGetValue(cert.SerialNumber, out X509CrlEntry entry) &&
                   entry.RevocationDate <= DateTime.Now;
        }

        /// <summary>
        /// Only the first distribution-points extension whose parse result is non-null is used. An
        /// empty list is non-null and ends the search. Returns null when no such extension exists
        /// or when enumeration fails.
        /// </summary>
        public IEnumerable<string> GetCrlUrlsByCertificate(X509Certificate2 cert)
        {
            try
            {
                return cert.Extensions
                    .Cast<X509Extension>()
                    .Where(x => x.Oid.Value.Equals(CertCrlExtension))
                    .Select(@extension => GetCrlUrlFromExtension(@extension))
                    .FirstOrDefault(a => a != null);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Ошибка при получении ссылок на CRL: {ex}");
                return null;
            }
        }

        private IEnumerable<string> GetCrlUrlFromExtension(X509Extension extension)
        {
            try
            {
                var urlRegex = new Regex("URL=(?<url>[\\S]*)");
                var asnEncodedData = new AsnEncodedData(extension.Oid, extension.RawData);
                // Multi-line text rendering of the extension supplied by the platform. When it
                // contains URL= entries, those are returned and the DER walk below is skipped.
                var value = asnEncodedData.Format(true);

                if (!string.IsNullOrEmpty(value.Trim()))
                {
                    List<string> linkEntries = urlRegex.Matches(value)
                        .Cast<Match>()
                        .Select(match => match.Groups["url"].Value)
                        .ToList();

                    if (linkEntries.Count > 0)
                        return linkEntries;
                }

                List<string> urls = new List<string>();

                // Fallback that walks the DER directly. It reads the outer SEQUENCE of
                // distribution points and, from each point, takes the [0] distributionPoint, its
                // [0] fullName and the [6] URI name, decoded as ASCII.
                AsnReader asn = new AsnReader(asnEncodedData.RawData, AsnEncodingRules.DER);
                if (asn.PeekTag() == Asn1Tag.Sequence)
                {
                    AsnReader implicitTags = asn.ReadSequence(Asn1Tag.Sequence);
                    while (implicitTags.HasData)
                    {
                        if (implicitTags.PeekTag() == Asn1Tag.Sequence)
                        {
                            Asn1Tag cdp0 = new(TagClass.ContextSpecific, 0);
                            Asn1Tag generalName = new(TagClass.ContextSpecific, 6);

                            // Only the first name inside each distribution point is read; any
                            // later names in the same point are not visited.
                            var linkRaw = implicitTags.ReadSequence(Asn1Tag.Sequence)
                                .ReadSequence(cdp0)
                                .ReadSequence(cdp0)
                                .ReadOctetString(generalName);

                            urls.Add(Encoding.ASCII.GetString(linkRaw));
                        }
                        else
                        {
                            // Skips any element that is not a sequence so the loop keeps advancing
                            // instead of stalling on it.
                            implicitTags.ReadEncodedValue();
                        }
                    }
                }

                return urls;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Ошибка при получении ссылок на CRL из расширений сертификата: {ex}");
                return null;
            }
        }

        /// <summary>
        /// The Base64 text of the MD5 digest of the downloaded bytes, stored as CrlData.Hash next
        /// to the raw data.
        /// </summary>
        private static string ComputeCrlHash(byte[] rowData)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(rowData));
            }
        }
    }
}
