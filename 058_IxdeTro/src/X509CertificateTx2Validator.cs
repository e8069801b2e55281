/*
 * Runs a fixed sequence of certificate checks, each switched on by a flag in
 * CommonValidatorParams: GOST-only signature algorithm, self-signature, chain building, validity
 * period, private key usage period and presence of the private key. The first failing check sets
 * error to a message, logs it at trace level and returns false. If every enabled check passes, the
 * method returns true and error stays empty. Checks that need the native certificate go through
 * ICryptHelper with the raw handle.
 */
using System;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Models.Validators;
using IxdeTro.Helper.Static;
using IxdeTro.InternalInterfaces;

namespace IxdeTro;

internal class X509CertificateTx2Validator : IX509CertificateTx2Validator
{
    private readonly CommonValidatorParams _params;
    private readonly ICryptHelper _cryptHelper;
    /// <summary>
    /// Protected so that the re-enrollment subclass logs through the same adapter.
    /// </summary>
    protected readonly ICryptoLoggerAdapter _logger;
    public X509CertificateTx2Validator(ICryptHelper cryptoHelper, CommonValidatorParams parameters, ICryptoLoggerAdapter logger)
    {
        _cryptHelper = cryptoHelper;
        _params = parameters;
        _logger = logger;
    }

    public virtual bool TryValidate(X509Certificate2Tx certificate, out string error)
    {
        error = string.Empty;
        _logger.LogTrace("Валидируем сертификат: " + certificate.Thumbprint);
        // DangerousGetHandle returns the raw pointer without adding a reference, so the
        // certificate must stay undisposed for the whole method.
        var certHandle = certificate.InnerHandle.DangerousGetHandle();
        if (_params.OnlyGost)
        {
            try
            {
                // Accepts only the two signature algorithm OIDs that the error text ties to GOST R
                // 34.10-2012.
                if (certificate.SignatureAlgorithm.Value != "1.2.643.7.1.1.3.2" &&
                    certificate.SignatureAlgorithm.Value != "1.2.643.7.1.1.3.3")
                {
                    error = "Сертификат не предполагает использование алгоритма цифровой подписи ГОСТ Р 34.10-2012";
                    _logger.LogTrace(error);
                    return false;
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // When reading the OID throws CryptographicException, the check falls back to the
                // certificate's hash algorithm and accepts only the 256-bit and 512-bit GOST R
                // 34.11-2012 digests.
                if (certificate.HashAlgorithm != HashAlgorithm.GOST_R3411_2012_256 &&
                    certificate.HashAlgorithm != HashAlgorithm.GOST_R3411_2012_512)
                {
                    error = "Сертификат не предполагает использование алгоритма цифровой подписи ГОСТ Р 34.10-2012";
                    _logger.LogTrace(error);
                    return false;
                }
            }

            _logger.LogTrace("Проверили на флаг OnlyGost");
        }

        // A native context is built from the same handle to reach pCertInfo for the self-signature
        // check.
        var context = CertHelper.CreateCertContextFromPtr(certHandle);

        // A false result from CheckCertForNotSignByHimSelft is reported as a self-signed
        // certificate.
        if (_params.CheckSelfSign && !_cryptHelper.CheckCertForNotSignByHimSelft(context.pCertInfo))
        {
            error = "Сертификат самоподписанный";
            _logger.LogTrace(error);
            return false;
        }

        if (_params.CheckSelfSign) _logger.LogTrace("Проверили на флаг CheckSelfSign");

        if (_params.CheckChain && !_cryptHelper.CheckChainForCert(certHandle))
        {
            error = "Для указанного сертификата не удается построить цепочку";
            _logger.LogTrace(error);
            return false;
        }

        if (_params.CheckChain) _logger.LogTrace("Проверили на флаг CheckChain");

        if (_params.CheckTimeValidity)
        {
            // Compares local time with the validity window. Both bounds are inclusive, so the
            // certificate still passes at exactly NotAfter.
            var now = DateTime.Now;
            if (certificate.NotBefore > now || certificate.NotAfter < now)
            {
                error = "Не наступил срок начала действия или истекший сертификат!";
                _logger.LogTrace(error);
                return false;
            }

            _logger.LogTrace("Проверили на флаг CheckTimeValidity");
        }

        if (_params.CheckPrivateCertValidity)
        {
            // Uses the same inclusive window, checked against the private key usage period instead
            // of the certificate's.
            var now = DateTime.Now;
            if (certificate.NotBeforePrivateKey > now || certificate.NotAfterPrivateKey < now)
            {
                error = "Срок действия закрытого ключа электронной подписи истек!";
                _logger.LogTrace(error);
                return false;
            }

            _logger.LogTrace("Проверили на флаг CheckPrivateCertValidity");
        }

        // Asks the native helper whether the certificate's private key can be found. On failure
        // the thumbprint is put into the message.
        if (_params.ValidatePrivateKey && !_cryptHelper.CertCheckPrivateKey(certHandle))
        {
            error = "Не удалось найти закрытый ключ сертификата " + certificate.Thumbprint;
            _logger.LogTrace(error);
            return false;
        }

        if (_params.ValidatePrivateKey) _logger.LogTrace("Проверили на флаг ValidatePrivateKey");

        _logger.LogTrace("Базовые проверки сертификата пройдены");
        return true;
    }
}
