/*
 * Entry point for signing and for certificate viewing, which hands the work to coordinators built
 * by LegacySignDependencyFactory. ProcessSign builds a process context that wires together
 * certificate preparation, request loading and the request loop, where each request is routed by
 * its profile status through the profile handler map. An exception escaping that path sets the
 * form's return value to a data-processing error. The remaining helpers each wrap one PDF or
 * signature operation, logging failures and returning null, false or -1 instead of throwing.
 */
#region -- Legacy-fixed : Using ---

using System;
using System.Linq;
using System.Threading.Tasks;
using iTextSharp.text.pdf;
using iTextSharp.text.log;
using iTextSharp.text;
using System.IO;
using System.Net.Http;
using QuataVik.Services.Logging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using NLog;
using QuataVik.Legacy.Payment;
using QuataVik.Legacy.Sign;

#endregion -- Using ---

namespace QuataVik.Legacy.Sign;

internal class SignFunc
{
    #region -- Variables ---
    #region - Private Variable Declaration -
    /// <summary>
    /// Static, so all instances share one logger; it is handed to the dependency factory and to the
    /// certificate-info context.
    /// </summary>
    private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private readonly MainForm _mainForm;
    private readonly LegacyPdfSignatureService _pdfSignatureService;
    private readonly LegacySignProfileHandlerMap _profileHandlerMap;
    private readonly LegacySignCertificatePreparationCoordinator _certificatePreparationCoordinator;
    private readonly LegacySignCertificateInfoCoordinator _certificateInfoCoordinator;
    private readonly LegacySignRequestListCoordinator _requestListCoordinator;
    private readonly LegacySignRequestLoopCoordinator _requestLoopCoordinator;
    private readonly LegacySignProcessCoordinator _signProcessCoordinator;
    #endregion -- Private Variable Declaration ---

    #region - Delegte Declation -
    private delegate void SetProgressBarCallback(bool bUpdate);
    #endregion

    #region - Class Event declaration -
    #endregion
    #region - Class Property Declaration -
    #endregion
    #region - Event Handler -
    #endregion
    #endregion

    #region -- Constructor / Destructor ---

    /// <summary>
    /// Builds a new context on each call; the loop's handler dispatches on procInfo.Status, so
    /// document and contract profiles reach different handlers.
    /// </summary>
    private LegacySignProcessContext CreateSignProcessContext()
    {
        return new LegacySignProcessContext
        {
            WriteLogItem = flag => _mainForm.WriteLogItem(flag),
            SetComplete = _mainForm.Dlg.SetComplete,
            TryPrepareCertificateAsync = _certificatePreparationCoordinator.TryPrepareAsync,
            TryLoadSignatureRequestsAsync = _requestListCoordinator.TryLoadAsync,
            ProcessSignatureRequestsAsync = (certificate, signProcInfo, requests) =>
                _requestLoopCoordinator.ProcessAsync(certificate, signProcInfo, requests, processRequestAsync: (cert, procInfo, request, index, max, saveSignatureSettings) =>
                    _profileHandlerMap.ExecuteAsync(procInfo.Status, cert, procInfo, request, index, max, saveSignatureSettings))
        };
    }

    /// <summary>
    /// Routes viewing to the main form's certificate functions and fatal logging to this class's
    /// logger.
    /// </summary>
    private LegacySignCertificateInfoContext CreateCertificateInfoContext()
    {
        return new LegacySignCertificateInfoContext
        {
            ViewCertificateInfoAsync = certProcInfo => _mainForm.CertFunc.ViewCertificateInfo(certProcInfo),
            LogFatal = logger.Fatal
        };
    }
    internal SignFunc(MainForm mForm)
    {
        // Rejects a null form before the factory uses it; every coordinator comes from one factory
        // result, built from the same form and logger.
        _mainForm = mForm ?? throw new ArgumentNullException(nameof(mForm));
        var dependencies = LegacySignDependencyFactory.Create(_mainForm, logger);
        _pdfSignatureService = dependencies.PdfSignatureService;
        _profileHandlerMap = dependencies.ProfileHandlerMap;
        _certificatePreparationCoordinator = dependencies.CertificatePreparationCoordinator;
        _certificateInfoCoordinator = dependencies.CertificateInfoCoordinator;
        _requestListCoordinator = dependencies.RequestListCoordinator;
        _requestLoopCoordinator = dependencies.RequestLoopCoordinator;
        _signProcessCoordinator = dependencies.SignProcessCoordinator;
    }
    #endregion

    #region -- Methods ---
    #region - Method Public -
    // Legacy-fixed: shows certificate info through the certificate-info coordinator.
    internal async Task<bool> ViewCertificateInfo(SignProcessInfo signProcInfo)
    {
        return await _certificateInfoCoordinator.ViewAsync(signProcInfo, CreateCertificateInfoContext());
    }

    // Legacy-fixed: wraps unexpected sign failures with legacy logging and return code.
    internal async Task<bool> ProcessSign(SignProcessInfo signProcInfo)
    {
        try
        {
            // Only exceptions that reach this catch set ReturnValue here; failures that the
            // coordinator reports as false pass straight through.
            return await _signProcessCoordinator.ProcessAsync(signProcInfo, CreateSignProcessContext());
        }
        catch (Exception ex)
        {
            _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Fatal(ex);
            return false;
        }
    }

    // Legacy-fixed: loads the signature image from the given path.
    private bool GetSignatureImage(string imgPath, ref Image sImg)
    {
        try
        {
            sImg = Image.GetInstance(imgPath);
            // A null image is reported as false, the same as a thrown error, which is logged as
            // fatal.
            return sImg != null;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    // Legacy-fixed: preserves original first-page size lookup behavior.
    internal Rectangle GetPageSize(ref PdfReader pdfR)
    {
        try
        {
            // iTextSharp numbers pages from 1, so this reads the first page; a failure returns
            // null, which callers must handle.
            return pdfR.GetPageSize(1);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "stage=sign_render_page_size code=READ_PAGE_SIZE_FAILED");
            return null;
        }
    }

    // Legacy-fixed: preserves original signature field and appearance construction flow.
    private bool BuildSignature(
        ref PdfSignatureAppearance pdfSa,
        ref X509Certificate2 cCertificate)
    {
        try
        {
            // Exceptions from the service are logged as fatal and reported as false, the same as a
            // refused build.
            return _pdfSignatureService.TryBuildSignature(pdfSa, cCertificate, Define.SignatureBufferSize);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    // Legacy-fixed: preserves original hash signing path.
    internal byte[] SignMsg(byte[] hMsg, ref X509Certificate2 cCertificate, bool bDetached)
    {
        try
        {
            // On an exception this returns null instead of signature bytes, so callers must check
            // for null before embedding the result.
            return _pdfSignatureService.SignHash(hMsg, cCertificate, bDetached);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "stage=sign_render_hash code=SIGN_HASH_FAILED");
            return null;
        }
    }
        

    // Legacy-fixed: preserves original signature counting path.
    internal int GetFileSignaturesCount(ref PdfReader pdfReader)
    {
        try
        {
            // Counts the signature names in the AcroForm fields; -1 marks a read error and differs
            // from 0 for an unsigned file.
            return pdfReader.AcroFields.GetSignatureNames().Count();
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return -1;
        }
    }
    #endregion
    #endregion


}
