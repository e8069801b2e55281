using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Models.Validators;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Sign.Common;
using Processor.Interfaces.DTO.Sign.SignSoap;
using Processor.Interfaces.DTO.Storage.Common;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Abstractions.Enums;
using TA.IxdeTro.Integration.Model;
using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;

namespace TA.IxdeTro.Integration.Extensions;

/// <summary>
/// Certificate search, validators and result conversion over <see cref="IIxdeTro"/> as the request
/// handlers use them.
/// </summary>
public static class IxdeTroExtensions
{
    public static IX509CertificateTx2Validator CreateValidator(this IIxdeTro ixdeTro, AdditionalCertParams certParams,
        bool validatePrivateKey = false)
        => ixdeTro.CreateValidator(MakeValidatorParams(certParams, validatePrivateKey, false));

    /// <summary>The settings' DisableCheckPrivateKeyDateValidity turns the private key's date check off.</summary>
    public static IX509CertificateTx2Validator CreateValidator(this IIxdeTro ixdeTro, AdditionalCertParams certParams,
        ICrossCryptoSettings settings, bool validatePrivateKey = false)
        => ixdeTro.CreateValidator(MakeValidatorParams(certParams, validatePrivateKey,
            validatePrivateKey && settings?.DisableCheckPrivateKeyDateValidity != true));

    public static IX509CertificateTx2Validator CreateValidatorOnlyForPrivateKey(this IIxdeTro ixdeTro)
        => ixdeTro.CreateValidator(new CommonValidatorParams { ValidatePrivateKey = true });

    public static IX509CertificateTx2Validator CreateValidatorForReenroll(this IIxdeTro ixdeTro, AdditionalCertParams certParams,
        DateTime dateForValidate)
    {
        var checks = MakeValidatorParams(certParams, false, false);
        return ixdeTro.CreateValidatorForReenroll(new ReenroleValidatorParams
        {
            CheckChain = checks.CheckChain,
            CheckCrl = checks.CheckCrl,
            CheckTimeValidity = checks.CheckTimeValidity,
            OnlyGost = checks.OnlyGost,
            DateForValidate = dateForValidate
        });
    }

    private static CommonValidatorParams MakeValidatorParams(AdditionalCertParams certParams, bool validatePrivateKey,
        bool checkPrivateCertValidity)
        => new()
        {
            CheckChain = certParams.CheckChain,
            CheckCrl = certParams.CheckCrl,
            CheckTimeValidity = certParams.CheckTimeValidity,
            OnlyGost = certParams.OnlyGost,
            ValidatePrivateKey = validatePrivateKey,
            CheckPrivateCertValidity = checkPrivateCertValidity
        };

    /// <summary>A certificate of the store (default "My") by thumbprint; none found throws.</summary>
    public static X509Certificate2Tx GetCertificateByThumbprint(this IIxdeTro ixdeTro, string thumb, string storeName,
        CancellationToken cancellationToken = default, IX509CertificateTx2Validator certValidator = null,
        StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return ixdeTro.OpenStore(storeLocation, StoreNameOrDefault(storeName)).FindByThumb(thumb, certValidator)
               ?? throw NotFound(thumb);
    }

    public static X509Certificate2Tx GetCertificateByThumbprintInMachineStore(this IIxdeTro ixdeTro, string thumb,
        string storeName, CancellationToken cancellationToken = default, IX509CertificateTx2Validator certValidator = null)
        => ixdeTro.GetCertificateByThumbprint(thumb, storeName, cancellationToken, certValidator, StoreLocation.LocalMachine);

    public static X509Certificate2Tx GetCertificateBySerialNumber(this IIxdeTro ixdeTro, string serialNumber,
        string storeName, CancellationToken cancellationToken = default, IX509CertificateTx2Validator certValidator = null,
        StoreLocation storeLocation = StoreLocation.CurrentUser)
        => ixdeTro.OpenStore(storeLocation, StoreNameOrDefault(storeName))
               .FindBySerialNumber(serialNumber, certValidator, cancellationToken)
           ?? throw NotFound(serialNumber);

    /// <summary>A certificate from its base64 body (not searched in a store).</summary>
    public static X509Certificate2Tx GetCertificateByPublicKey(this IIxdeTro ixdeTro, string publicKeyBase64,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return ixdeTro.CreateCertByPublicKeyBase64(publicKeyBase64);
    }

    /// <summary>
    /// A certificate by the field the parameters name, checked as the request asks (chain, CRL, dates).
    /// </summary>
    public static X509Certificate2Tx GetCertificateBySearchType(this IIxdeTro ixdeTro, MinimalInputUniversalObjectDto input,
        ICertFindParams findParams, CancellationToken cancellationToken = default)
    {
        var validator = ixdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input));
        return findParams.TypeToSearchBy switch
        {
            CertParams.SerialNumber => ixdeTro.GetCertificateBySerialNumber(findParams.DataToSearch, input.StoreName,
                cancellationToken, validator),
            CertParams.Base64Str => ixdeTro.CreateCertByPublicKeyBase64(findParams.DataToSearch, validator)
                                    ?? throw NotFound(findParams.DataToSearch),
            _ => ixdeTro.GetCertificateByThumbprint(findParams.DataToSearch, input.StoreName, cancellationToken, validator)
        };
    }

    /// <summary>One certificate per search parameter, in their order; any one not found throws.</summary>
    public static List<X509Certificate2Tx> GetCertificates(this IIxdeTro ixdeTro, IEnumerable<ICertFindParams> findParams,
        MinimalInputUniversalObjectDto input, CancellationToken cancellationToken = default)
    {
        var result = new List<X509Certificate2Tx>();
        try
        {
            foreach (var param in findParams)
            {
                cancellationToken.ThrowIfCancellationRequested();
                result.Add(ixdeTro.GetCertificateBySearchType(input, param, cancellationToken));
            }
        }
        catch
        {
            result.DisposeListOf();
            throw;
        }

        return result;
    }

    /// <summary>The first certificate that the parameters find.</summary>
    public static X509Certificate2Tx GetCertificate(this IIxdeTro ixdeTro, IEnumerable<ICertFindParams> findParams,
        MinimalInputUniversalObjectDto input, CancellationToken cancellationToken = default)
    {
        var param = findParams.FirstOrDefault() ?? throw NotFound(string.Empty);
        return ixdeTro.GetCertificateBySearchType(input, param, cancellationToken);
    }

    /// <summary>The signers of a SOAP signature from the request's list (thumbprint, actor, ids).</summary>
    public static List<SoapXmlSigner> ConvertSoapXmlSigners(this IIxdeTro ixdeTro, XmlSignerInfo signerInfo,
        AdditionalCertParams certParams, ICrossCryptoSettings settings, CancellationToken cancellationToken = default)
    {
        var validator = ixdeTro.CreateValidator(certParams, settings, true);
        var result = new List<SoapXmlSigner>();
        try
        {
            foreach (var signer in signerInfo?.XmlSigners ?? new List<Processor.Interfaces.DTO.Sign.SignSoap.XmlSigner>())
            {
                result.Add(new SoapXmlSigner
                {
                    Certificate = ixdeTro.GetCertificateByThumbprint(signer.Thumb, certParams.NameOfStorage,
                        cancellationToken, validator),
                    Actor = signer.Actor,
                    Id = signer.Id,
                    AuthorityGuid = signer.AuthorityGuid
                });
            }
        }
        catch
        {
            result.ForEach(s => s.Certificate.Dispose());
            throw;
        }

        return result;
    }

    /// <summary>
    /// The verify result as the client sees it: one entry per signer; the signature is good when it has
    /// signers and each of their signatures holds. Certificate validity is its validity period.
    /// </summary>
    public static CheckSignBaseDto ConvertCheckSignResult(this IIxdeTro ixdeTro, IVerifyResult verifyResult, string storeName)
    {
        var validator = ixdeTro.CreateValidator(new CommonValidatorParams { CheckTimeValidity = true });
        var signs = new List<Signs>();
        try
        {
            foreach (var signer in verifyResult?.Signers ?? Enumerable.Empty<ISigner>())
            {
                var cert = signer.SignerCert;
                string error = null;
                var certValid = cert != null && validator.TryValidate(cert, out error);
                signs.Add(new Signs
                {
                    CertValid = certValid,
                    SignValid = signer.IsValidSign,
                    SignOk = signer.IsValidSign && certValid,
                    SignCn = cert?.CompanyName,
                    SignCertThumb = cert?.Thumbprint,
                    SignDt = verifyResult.SignTime ?? default,
                    PublicKeyBodyInBase64 = cert == null ? null : Convert.ToBase64String(cert.RawData),
                    ErrMsg = error
                });
            }
        }
        finally
        {
            verifyResult?.Dispose();
        }

        return new CheckSignBaseDto
        {
            SignsCount = signs.Count,
            IsSignOk = signs.Count > 0 && signs.All(s => s.SignValid),
            SignsInfo = signs
        };
    }

    public static AdditionalCertParams CreateDefaultInfoFromInputDto(this MinimalInputUniversalObjectDto input,
        bool onlyGost = false)
        => AdditionalCertParams.CreateDefaultInfoFromInputDto(input, onlyGost);

    public static string DescribeCert(this X509Certificate2Tx cert)
        => cert == null ? "[нет сертификата]" : $"[{cert.Subject}] [{cert.Thumbprint}] [{cert.SerialNumber}]";

    public static X509Certificate2Tx LogCert(this X509Certificate2Tx cert, ILogger logger, string role = "")
    {
        logger.LogInformation($"Используется сертификат{role} {cert.DescribeCert()}");
        return cert;
    }

    /// <summary>Logs the certificates (or the converted list) and hands them on unchanged.</summary>
    public static T LogCertArray<T>(this T certs, ILogger logger)
    {
        if (certs is IEnumerable<X509Certificate2Tx> list)
        {
            foreach (var cert in list)
            {
                cert.LogCert(logger);
            }
        }
        else
        {
            logger.LogTrace($"Сертификаты: {Helpers.ObjectAdapter.PropertyList(certs)}");
        }

        return certs;
    }

    private static string StoreNameOrDefault(string storeName) => string.IsNullOrEmpty(storeName) ? "My" : storeName;

    private static IxdeTroException NotFound(string what)
        => new(ErrorCodes.CertificateNotFound, $"Сертификат [{what}] не найден");
}
