using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using QuataVik.Properties;
using QuataVik.Services.Logging;
using QuataVik.Services.Runtime;
using QuataVik.Services.UI;

namespace QuataVik.Legacy.Sign;

internal sealed class LegacySignCertificatePreparationCoordinator
{
    private readonly MainForm _mainForm;
    private readonly FastLog _logger;

    internal LegacySignCertificatePreparationCoordinator(MainForm mainForm, FastLog logger)
    {
        _mainForm = mainForm;
        _logger = logger;
    }

    /// <summary>
    /// Returns false with a null certificate when selection fails, and true with the certificate
    /// otherwise; an expiry warning alone does not cause a failure.
    /// </summary>
    internal async Task<(bool Success, X509Certificate2? Certificate)> TryPrepareAsync(SignProcessInfo signProcInfo)
    {
        string expireDate = string.Empty;
        string certificateName = string.Empty;

        // The null form argument is passed with the null-forgiving operator, so this call must
        // tolerate a missing owner.
        var certificateResult = await _mainForm.CertFunc.GetCertificateSelectionResult(null!, signProcInfo, false);
        var certificate = certificateResult.Certificate;
        if (certificate == null)
        {
            // The value "0" records in the log file that no certificate was used.
            _mainForm.IoFunc.WriteLogFile("Certificate", "0");
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            // Only the preferred-certificate outcomes produce a user message; any other outcome is
            // logged only.
            AppendSelectionFailureMessage(certificateResult.Outcome);
            _logger.Error(
                "stage=sign_prepare_certificate code=CERTIFICATE_MISSING outcome={Outcome}",
                certificateResult.Outcome);
            return (false, null);
        }

        var cert = certificate;
        if (signProcInfo.InfoMsg)
        {
            _mainForm.StartInfoDlg();
        }

        _mainForm.WriteLogItemStatus(LogFlag.Success);

        if (_mainForm.CertFunc.GetCertificateName(ref cert!, ref certificateName))
        {
            _mainForm.WriteLogItem(LogFlag.SignCertificate, certificateName);
        }

        // A false result here only logs an expiry notice, and signing still goes ahead with this
        // certificate.
        if (!_mainForm.CertFunc.CheckCertificateExpirationDate(ref cert!, ref signProcInfo, ref expireDate))
        {
            _mainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);
        }

        _mainForm.IoFunc.WriteLogFile("Certificate", cert.Subject);
        return (true, cert);
    }

    private void AppendSelectionFailureMessage(CertificateSelectionOutcome outcome)
    {
        var message = outcome switch
        {
            CertificateSelectionOutcome.PreferredNotFound =>
                GetResourceString("CERTIFICATE_PREFERRED_NOT_FOUND_MESSAGE",
                    "Saved certificate was not found on this computer."),
            CertificateSelectionOutcome.PreferredExpired =>
                GetResourceString("CERTIFICATE_PREFERRED_EXPIRED_MESSAGE",
                    "Saved certificate has expired."),
            _ => null
        };

        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        _mainForm.UpdateTextToLog(" " + message!, LogItemSeverity.Error);
    }

    private static string GetResourceString(string key, string fallback)
    {
        var value = Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        // A missing or blank localized string falls back to the English text passed in.
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }
}
