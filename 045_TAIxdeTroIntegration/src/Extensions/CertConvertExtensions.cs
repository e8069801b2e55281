/*
 * Static extension methods that turn the crypto library's X509Certificate2Tx certificates and
 * ITokenInfo token data into the service's DTOs. ConvertCertsToLoadAllCertFormat builds the
 * certificate list response, fills token info through ConvertTokenInfoExtended, and then releases
 * every input certificate through DisposeListOf. ConvertToCertDesc copies into an object the
 * caller supplies, while ConvertCert creates a small base DTO. Both apply the same rule: a
 * certificate with a SNILS gets its Cn rebuilt from its surname and given name.
 */
using Processor.Interfaces.DTO.CertOperation.Common;
using Processor.Interfaces.DTO.CertOperation.LoadAllCerts;
using Processor.Interfaces.DTO.Storage.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Data.InternalAbstract;

namespace TA.IxdeTro.Integration.Extensions;

/// <summary>
/// Методы расширений для конвертации сертификатов
/// </summary>
public static class CertConvertExtensions
{
    /// <summary>
    /// Конвертация сертификатов в формат выдачи списка сертификатов, после чего они освобождаются
    /// </summary>
    /// <param name="certificate2Tx">Список с сертификатами</param>
    public static List<CertDescription> ConvertCertsToLoadAllCertFormat(this IEnumerable<X509Certificate2Tx> certificate2Tx)
    {
        // Materializes the sequence once, so the instances converted below are the same ones
        // disposed in the finally block.
        var rtCerts = certificate2Tx.ToList();
        var responseCert = new List<CertDescription>();
        try
        {
            foreach (var rtCert in rtCerts)
            {
                // Certificates are deduplicated by the pair of thumbprint and serial number, and
                // the first one seen supplies all the fields.
                var existsCert = responseCert.FirstOrDefault(q =>
                    q.Thumb == rtCert.Thumbprint && q.SerialNumber == rtCert.SerialNumber);
                if (existsCert != null)
                {
                    // A later duplicate only contributes token info, and only when the kept entry
                    // has none. For example, one certificate seen first without a token and then
                    // again on a token ends up as a single entry that carries that token's info.
                    if (existsCert.TokenInfo == null)
                    {
                        existsCert.TokenInfo = rtCert.TokenInfo?.ConvertTokenInfoExtended();
                    }

                    continue;
                }

                // ConvertTokenInfoExtended is an extension method that returns null on a null
                // receiver, so a certificate without token info gets a null TokenInfo and no
                // exception. Dates use the "O" round-trip format, an ISO 8601 string.
                responseCert.Add(new CertDescription()
                {
                    TokenInfo = rtCert.TokenInfo.ConvertTokenInfoExtended(),
                    AuthorityKeyIdentifier = rtCert.AuthorityKeyIdentifier,
                    Cn = rtCert.CompanyName,
                    CnIssuer = rtCert.IssuerCompanyName,
                    Gn = rtCert.GivenName,
                    DtNotAfter = rtCert.NotAfter.ToString("O"),
                    DtNotBefore = rtCert.NotBefore.ToString("O"),
                    Inn = rtCert.Inn,
                    Org = rtCert.O,
                    SerialNumber = rtCert.SerialNumber,
                    Sn = rtCert.Surname,
                    Snils = rtCert.Snils,
                    Subject = rtCert.SubjectWithOids,
                    Thumb = rtCert.Thumbprint
                });
            }

            return responseCert;
        }
        finally
        {
            // Runs whether the loop succeeds or throws, so callers hand the certificates over to
            // this method and must not use them after the call.
            DisposeListOf(rtCerts);
        }
    }
    
    /// <summary>
    /// Конвертирует из формата ТА в формат токена всякие поля в выдаче ответа сервиса
    /// </summary>
    /// <param name="tokenInfo">Информация по токену</param>
    public static TokenInfo ConvertTokenInfo(this ITokenInfo tokenInfo)
    {
        // Null in gives null out. Only the slot, the token name (as Model), the serial number and
        // the version are carried over.
        if (tokenInfo == null)
        {
            return null;
        }

        return new TokenInfo()
        {
            SlotId = tokenInfo.SlotId,
            Model = tokenInfo.TokenName,
            SerialNumber = tokenInfo.SerialNumber,
            Version = tokenInfo.Version
        };
    }
    
    /// <summary>
    /// Конвертирует из формата ТА в более расширенный формат токена
    /// </summary>
    /// <param name="tokenInfo">Информация по токену</param>
    public static TokenInfoExtended ConvertTokenInfoExtended(this ITokenInfo tokenInfo)
    {
        // Null in gives null out. Unlike ConvertTokenInfo, this carries the token type but not the
        // token name or the serial number.
        if (tokenInfo == null)
        {
            return null;
        }

        return new TokenInfoExtended()
        {
            TokenType = tokenInfo.TokenType,
            SlotId = tokenInfo.SlotId,
            Version = tokenInfo.Version
        };
    }
    
    /// <summary>
    /// Освобождает ресурсы переданных сертификатов
    /// </summary>
    public static void DisposeListOf(this List<X509Certificate2Tx> certToDispose)
    {
        foreach (var c in certToDispose)
        {
            // Each disposal is wrapped on its own, so a failure on one certificate is swallowed
            // and the rest are still released.
            try
            {
                c.Dispose();
            }
            catch
            {
                // ignore
            }
        }
    }
    
    /// <summary>
    /// Конвертация из формата tx в формата ТА
    /// </summary>
    /// <param name="originalCert">Сертификат из формата крипто-либы</param>
    /// <param name="resCertObject">Объект результата</param>
    public static void ConvertToCertDesc(this X509Certificate2Tx originalCert, CertDesc resCertObject)
    {
        // Overwrites the listed fields of the existing object. Fields of CertDesc not assigned
        // here keep whatever the caller set.
        resCertObject.Cn = originalCert.CompanyName;
        resCertObject.Country = originalCert.Country;
        resCertObject.Eku = originalCert.Eku;
        resCertObject.Email = originalCert.Email;
        resCertObject.GivenName = originalCert.GivenName;
        resCertObject.Inn = originalCert.Inn;
        resCertObject.InnFl = originalCert.InnFl;
        resCertObject.IsFL63Cert = originalCert.IsFL63Cert;
        resCertObject.Issuer = originalCert.Issuer;
        resCertObject.Locality = originalCert.Locality;
        resCertObject.O = originalCert.O;
        resCertObject.Ogrn = originalCert.Ogrn;
        resCertObject.OgrnIp = originalCert.Ogrnip;
        resCertObject.Ou = originalCert.Ou;
        // Holds the Base64 of the certificate's full RawData encoding.
        resCertObject.PublicKeyBodyInBase64 = Convert.ToBase64String(originalCert.RawData);
        resCertObject.PublicKeyOid = originalCert.PublicKeyOid;
        resCertObject.RnsFss = originalCert.RnsFss;
        resCertObject.RootCn = originalCert.RootCn;
        resCertObject.RootSerialNumber = originalCert.RootSerialNumber;
        resCertObject.SerialNumber = originalCert.SerialNumber;
        resCertObject.Snils = originalCert.Snils;
        resCertObject.State = originalCert.State;
        resCertObject.RootThumb = originalCert.RootThumb;
        resCertObject.Street = originalCert.Street;
        resCertObject.SurName = originalCert.Surname;
        resCertObject.Thumb = originalCert.Thumbprint;
        resCertObject.Title = originalCert.Title;
        // Dates become OLE Automation doubles: whole days plus a fraction for the time of day.
        resCertObject.NotAfter = originalCert.NotAfter.ToOADate();
        resCertObject.NotBefore = originalCert.NotBefore.ToOADate();
        resCertObject.ProviderName = originalCert.ProviderName;
        // A single certificate contributes a one-element list holding its own store name.
        resCertObject.StoreName = new List<string>() { originalCert.StoreName };

        // For a certificate with a SNILS, Cn is replaced by "surname given-name". For example,
        // surname A and given name B give "A B", and an empty O falls back to that same string.
        // The check reads the values just copied above.
        if (!string.IsNullOrEmpty(resCertObject.Snils))
        {
            resCertObject.Cn = $"{resCertObject.SurName} {resCertObject.GivenName}";
            if (string.IsNullOrEmpty(resCertObject.O))
            {
                resCertObject.O = resCertObject.Cn;
            }
        }
    }
    
    /// <summary>
    /// Конвертирует из формата выдачи крипто-либы в формат общего dto сервиса ТА
    /// </summary>
    /// <param name="cert">Сертификат из формата крипто-библиотеки</param>
    public static CertDescBase ConvertCert(
        this X509Certificate2Tx cert)
    {
        var resCertObject = new CertDescBase
        {
            SerialNumber = cert.SerialNumber,
            Cn = cert.CompanyName,
            Issuer = cert.Issuer,
            Thumb = cert.Thumbprint,
            O = cert.O
        };
        // Applies the same SNILS rule as ConvertToCertDesc, but reads the values straight from the
        // certificate.
        if (!string.IsNullOrEmpty(cert.Snils))
        {
            resCertObject.Cn = $"{cert.Surname} {cert.GivenName}";
            if (string.IsNullOrEmpty(cert.O))
            {
                resCertObject.O = resCertObject.Cn;
            }
        }

        return resCertObject;
    }
}
