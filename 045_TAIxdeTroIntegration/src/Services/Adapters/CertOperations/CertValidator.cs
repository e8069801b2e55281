/*
 * Decides, from adapter settings and certificate fields, whether a certificate counts as a
 * first-person certificate and whether IsCertNewQES treats it as legally valid. Both checks
 * consult the issuer allow list through OnlyAllowCertIssuerInn. Each outcome is logged with its
 * reason at Trace level.
 */
using System;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Data.InternalAbstract;

namespace TA.IxdeTro.Integration.Services.Adapters.CertOperations;

/// <inheritdoc />
public class CertValidator : ICertValidator
{
    private readonly ILogger<CertValidator> _logger;
    private readonly IIxdeTroAdapterSettings _crossCryptoAdapterSettings;

    /// <inheritdoc />
    public CertValidator(
        ILogger<CertValidator> logger,
        IIxdeTroAdapterSettings crossCryptoAdapterSettings)
    {
        _logger = logger;
        _crossCryptoAdapterSettings = crossCryptoAdapterSettings;
    }

    /// <inheritdoc />
    public bool IsCertFirstPerson(X509Certificate2Tx cert)
    {
        // The IsAllCertFirstPeron setting accepts every certificate before any field is examined.
        if (_crossCryptoAdapterSettings.IsAllCertFirstPeron)
        {
            _logger.LogTrace($"Сертификат {cert.DescribeCert()} будет считаться первого лица " +
                             $"потому что проставлено в настройках, что все сертификаты публичны");
            return true;
        }

        // Apart from the global flag, a matching issuer is required but not enough: the
        // certificate still needs one of the fields checked below.
        if (!OnlyAllowCertIssuerInn(cert))
        {
            _logger.LogTrace(
                $"Сертификат {cert.DescribeCert()} НЕ будет считаться первого лица - " +
                $"издатель не в списке возможных издателей!");
            return false;
        }

        // When InnStrict is present, only a 10-character value qualifies, and Ogrnip is then not
        // consulted. For example, a 12-character InnStrict falls through to false even if Ogrnip
        // is set. Ogrnip counts only when InnStrict is empty.
        if (!string.IsNullOrEmpty(cert.InnStrict))
        {
            if (cert.InnStrict.Length == 10)
            {
                _logger.LogTrace(
                    $"Сертификат {cert.DescribeCert()} будет считаться первого лица " +
                    $"- есть поле ИНН и длина его 10!");
                return true;
            }
        }
        else if (!string.IsNullOrEmpty(cert.Ogrnip))
        {
            _logger.LogTrace(
                $"Сертификат {cert.DescribeCert()} будет считаться первого лица - есть поле ОГРНИП!");
            return true;
        }

        _logger.LogTrace(
            $"Сертификат {cert.DescribeCert()} НЕ будет считаться первого лица - нет " +
            $"необходимых полей по которым можно это сказать однозначно!");
        return false;
    }

    /// <inheritdoc />
    public bool IsCertNewQES(X509Certificate2Tx cert)
    {
        // With filtration disabled, every certificate passes.
        if (!_crossCryptoAdapterSettings.EnableFiltration)
        {
            _logger.LogTrace(
                $"Сертификат {cert.DescribeCert()} будет считаться валидным с точки зрения закона - отключена фильтрация!");
            return true;
        }

        // Here an allowed issuer is enough on its own, unlike in IsCertFirstPerson.
        if (OnlyAllowCertIssuerInn(cert))
        {
            _logger.LogTrace(
                $"Сертификат {cert.DescribeCert()} будет считаться валидным с точки зрения закона - " +
                $"сертификат издателя находиться в списке доступных!");
            return true;
        }

        // A certificate from another issuer passes only if it has none of InnStrict, Ogrn or
        // Ogrnip.
        if (string.IsNullOrEmpty(cert.InnStrict) && string.IsNullOrEmpty(cert.Ogrn) && string.IsNullOrEmpty(cert.Ogrnip))
        {
            _logger.LogTrace(
                $"Сертификат {cert.DescribeCert()} будет считаться валидным с точки зрения закона - нет полей ИНН ЮЛ, ОГРН и ОГРНИП");
            return true;
        }

        _logger.LogTrace(
            $"Сертификат {cert.DescribeCert()} НЕ будет считаться валидным с точки зрения закона - не нашлось причины считать его валидным!");
        return false;
    }

    private bool OnlyAllowCertIssuerInn(X509Certificate2Tx cert)
    {
        // Matches when any allowed entry occurs anywhere in the issuer string, ignoring case under
        // the invariant culture. An empty list matches nothing.
        foreach (var q in _crossCryptoAdapterSettings.AllowCertIssuerInn)
        {
            if (cert.Issuer.Contains(q, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
