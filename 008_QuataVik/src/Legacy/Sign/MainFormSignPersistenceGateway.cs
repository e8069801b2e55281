using System.Security.Cryptography.X509Certificates;
using QuataVik.Properties;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal sealed class MainFormSignPersistenceGateway : ILegacySignPersistenceGateway
{
    private readonly MainForm _mainForm;
    private readonly FastLog _logger;

    internal MainFormSignPersistenceGateway(MainForm mainForm, FastLog logger)
    {
        _mainForm = mainForm;
        _logger = logger;
    }

    /// <summary>
    /// Stores the certificate by thumbprint for the current user store, so a renewed certificate
    /// with a new thumbprint is not matched.
    /// </summary>
    public async Task<bool> SaveSignatureSettingsAsync(X509Certificate2 certificate, SignProcessInfo signProcInfo, Guid idOwner)
    {
        try
        {
            var settings = new SignatureSettings
            {
                IdUser = idOwner,
                CodeType = "SIGN_STORE",
                ParamLocation = "CURRENT_USER",
                ParamThumbprint = certificate.Thumbprint,
                ValidUntil = certificate.NotAfter,
                Position = 1
            };

            // If the certificate name can't be read, a localized default profile name is used
            // instead.
            if (!_mainForm.CertFunc.GetCertificateName(ref certificate, ref settings.ProfileName))
            {
                settings.ProfileName = _mainForm.UseLocalResources
                    ? Resources.DIGITAL_SIGNATURE
                    : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "DIGITAL_SIGNATURE", _mainForm.CurrentLanguage);
            }

            switch (signProcInfo.Status)
            {
                case SignProfileType.Sign:
                    settings.SignType = "MEDICAL_REPORT";
                    break;
                case SignProfileType.Contract:
                    settings.SignType = "CONTRACT";
                    break;
                // Profiles other than Sign and Contract are refused before anything is saved.
                default:
                    _logger.Fatal(
                        "stage=sign_settings code=UNKNOWN_PROFILE_TYPE status={Status}",
                        signProcInfo.Status);
                    return false;
            }

            return await _mainForm.SaveSignSignatureSettingsAsync(signProcInfo, settings);
        }
        catch (Exception exception)
        {
            _logger.Fatal(exception);
            return false;
        }
    }

    public async Task<(bool Success, Guid NewDocumentId)> SaveSignedDocumentAsync(SignatureRequest signRequestItem, SignProcessInfo signProcInfo, byte[] outputData)
    {
        Guid newDocumentId = Guid.Empty;
        // The document id is passed twice, in two separate parameter positions.
        var result = await _mainForm.SaveSignDataAsync(
            signRequestItem.IdOwner,
            signRequestItem.IdDocument,
            signRequestItem.IdDocument,
            signProcInfo,
            outputData,
            newDocumentId);
        return (result.Item1, result.Item2);
    }

    public async Task<(bool Success, Guid NewFileId)> SaveSignedContractAsync(
        SignatureRequest signRequestItem,
        SignProcessInfo signProcInfo,
        Guid idMasterAdmin,
        Guid idMasterOwner,
        byte[] outputData)
    {
        var result = await _mainForm.SaveSignContractDataAsync(
            signRequestItem.IdOwner,
            idMasterAdmin,
            signRequestItem.IdRequest,
            signRequestItem.IdDocument,
            idMasterOwner,
            signProcInfo,
            outputData,
            Guid.Empty);
        return (result.Item1, result.Item2);
    }
}
