/*
 * Extends the base validator for re-enrollment. Only after all base checks pass does it reject a
 * certificate whose validity window excludes both the current time and DateForValidate. It also
 * rejects a certificate that has no AuthorityKeyIdentifier.
 */
using System;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.InternalInterfaces;

namespace IxdeTro;

internal class X509CertificateTx2ValidatorForReenroll: X509CertificateTx2Validator
{
    private readonly DateTime _checkDateTime;
    public X509CertificateTx2ValidatorForReenroll(ICryptHelper cryptoHelper, ReenroleValidatorParams parameters, ICryptoLoggerAdapter logger)
        :base(cryptoHelper,new CommonValidatorParams(parameters), logger)
    {
        // DateForValidate is kept here. The same parameters are also converted to
        // CommonValidatorParams for the base checks.
        _checkDateTime = parameters.DateForValidate;
    }

    public override bool TryValidate(X509Certificate2Tx certificate, out string error)
    {
        if (!base.TryValidate(certificate, out error))
        {
            return false;
        }

        // Fails only when both dates fall outside the window. For example, a certificate expired
        // today but valid on DateForValidate passes.
        if ( IsExpiredDateTime(certificate,DateTime.Now) && IsExpiredDateTime(certificate, _checkDateTime))
        {
            error = "Не наступил срок начала действия или истекший сертификат!";
            _logger.LogTrace(error);
            return false;
        }
        _logger.LogTrace("Проверили на срок действия сертификата");
        if (string.IsNullOrEmpty(certificate.AuthorityKeyIdentifier))
        {
            error = "Отсутствует поле AuthorityKeyIdentifier";
            _logger.LogTrace(error);
            return false;
        }
        _logger.LogTrace("Проверили на поле AuthorityKeyIdentifier");
        _logger.LogTrace("Проверки сертификата для МВС пройдены");
        return true;
    }

    /// <summary>
    /// The bounds are inclusive: a date equal to NotBefore or NotAfter does not count as expired.
    /// </summary>
    private static bool IsExpiredDateTime(X509Certificate2Tx certificate, DateTime checkDateTime)
    {
        return checkDateTime < certificate.NotBefore || checkDateTime > certificate.NotAfter;
    }
}
