/*
 * Runs one remote signing job: it gets a certificate through the main form's certificate helper,
 * downloads base64 content, wraps it in a detached CMS/PKCS #7 signature, and posts the signature
 * or an error status back through the network helper. ProcessCSSZePodani drives the sequence and
 * reports each step both to the form's visible log and to the log file. Sign does the cryptography
 * and rethrows, so the caller can turn any signing exception into a sign-error status. After a
 * successful upload, the certificate's thumbprint, name and expiry are stored as signature
 * settings for the data's owner. The remaining helpers test or collect RSA private keys from a
 * certificate.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace QuataVik.OldExtLogic;
internal class CSSZePodaniFunc
{
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Main form whose certificate, network, file-log and dialog helpers every instance method goes
    /// through; set once in the constructor.
    /// </summary>
    private readonly MainForm mainForm;

    #region Konstruktor

    internal CSSZePodaniFunc(MainForm mForm)
    {
        try
        {
            mainForm = mForm;
        }
        catch (Exception e)
        {
            logger.Error(e);
        }
    }

    /// <summary>
    /// Hands the process info to the certificate helper as a CertProcessInfo and returns its
    /// result; any exception is logged as fatal and reported as false.
    /// </summary>
    internal async Task<bool> ViewCertificateInfo(CSSZePodaniProcessInfo csszepodaniProcInfo)
    {
        try
        {
            CertProcessInfo certificateInfo = csszepodaniProcInfo;
            bool bResult = await mainForm.CertFunc.ViewCertificateInfo(certificateInfo);

            return bResult;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Returns true whenever a certificate was found, even if reading, signing or uploading fails
    /// later; that outcome reaches the dialog through SetComplete instead. It returns false when no
    /// certificate is found or an exception escapes, and the exception case also sets the form's
    /// ReturnValue to ErrorDataProcess. Each handled failure posts a status code (EXT_ERROR_CERT,
    /// EXT_ERROR_READ or EXT_ERROR_SIGN), so the request's record shows which step stopped.
    /// </summary>
    internal async Task<bool> ProcessCSSZePodani(CSSZePodaniProcessInfo csszepodaniProcInfo)
    {
        try
        {
            bool bSuccess = true;
            string expireDate = string.Empty;
            string cName = string.Empty;
            string signedXML = string.Empty;
            string signedResult = string.Empty;
            X509Certificate2 sCertificate = null;
            CSSZePodaniReadDataResponse csszepodaniRequestItem = new();
            UpdateCSSZePodaniRequest csszepodaniUpdateReq = new();

            mainForm.WriteLogItem(LogFlag.SignInit);
            // The certificate comes back through the ref argument; a null return sends control to
            // the EXT_ERROR_CERT branch.
            if (await mainForm.CertFunc.GetCerfificate(ref sCertificate, ref csszepodaniProcInfo) != null)
            {
                mainForm.WriteLogItemStatus(LogFlag.Success);
                if (mainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    mainForm.WriteLogItem(LogFlag.SignCertificate, cName);

                if (!mainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref csszepodaniProcInfo, expireDate))
                    mainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);

                mainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);

                mainForm.WriteLogItem(LogFlag.CSSZePodaniDataDownload);
                // ReadData fills csszepodaniRequestItem in place: nempriBase64 holds the base64
                // content to sign and idRequest the id used for the upload.
                if (await mainForm.NetFunc.ReadData(csszepodaniProcInfo, csszepodaniRequestItem))
                {
                    // Only the length of the downloaded base64 text goes to the log file, not the
                    // data itself.
                    mainForm.IoFunc.WriteLogFile("ReadData", csszepodaniRequestItem.nempriBase64.Length.ToString());
                    mainForm.WriteLogItemStatus(LogFlag.Success);

                    mainForm.WriteLogItem(LogFlag.CSSZePodaniSignature, 1, 1);
                    // Sign rethrows its exceptions; a signing exception is treated as a failed
                    // signature so the EXT_ERROR_SIGN status is sent.
                    bool bSigned;
                    try
                    {
                        bSigned = Sign(sCertificate, csszepodaniRequestItem.nempriBase64, ref signedXML);
                    }
                    catch (Exception)
                    {
                        bSigned = false;
                    }
                    if (bSigned)
                    {
                        mainForm.IoFunc.WriteLogFile("SignXMLFile", signedXML.Length.ToString());
                        mainForm.WriteLogItemStatus(LogFlag.Success);

                        // The success update carries the request id from the downloaded data, the
                        // base64 CMS signature and the EXT_SIGNED status.
                        csszepodaniUpdateReq.idRequest = csszepodaniRequestItem.idRequest;
                        csszepodaniUpdateReq.signatureBase64 = signedXML;
                        csszepodaniUpdateReq.statusCode = "EXT_SIGNED";

                        mainForm.WriteLogItem(LogFlag.CSSZePodaniDataUpload, 1, 1);
                        if (await mainForm.NetFunc.UpdateRequest(csszepodaniProcInfo, csszepodaniUpdateReq))
                        {
                            mainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
                            mainForm.WriteLogItemStatus(LogFlag.Success);

                            // Settings are saved only after the upload succeeded; the save's
                            // boolean result is not checked, so a failed save does not change
                            // bSuccess.
                            await SaveSignatureSettings(sCertificate, csszepodaniProcInfo, csszepodaniRequestItem.idOwner);
                        }
                        else
                        {
                            mainForm.IoFunc.WriteLogFile("UpdateRequest", "0");
                            mainForm.WriteLogItemStatus(LogFlag.Error);
                            logger.Error("CSSZ UpdateRequest failed after signing.");
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        mainForm.IoFunc.WriteLogFile("SignXMLFile", "0");
                        mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Error("CSSZ Sign operation failed.");
                        bSuccess = false;
                        // Signing failed after a successful read, so the error status uses the id
                        // from the downloaded data.
                        csszepodaniUpdateReq.idRequest = csszepodaniRequestItem.idRequest;
                        csszepodaniUpdateReq.statusCode = "EXT_ERROR_SIGN";
                        await mainForm.NetFunc.UpdateRequest(csszepodaniProcInfo, csszepodaniUpdateReq);
                    }
                }
                else
                {
                    mainForm.IoFunc.WriteLogFile("ReadData", "0");
                    mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("CSSZ ReadData failed.");
                    bSuccess = false;
                    // ReadData failed, so the response holds no id and the error status names
                    // the link's request.
                    csszepodaniUpdateReq.idRequest = csszepodaniProcInfo.Id;
                    csszepodaniUpdateReq.statusCode = "EXT_ERROR_READ";
                    await mainForm.NetFunc.UpdateRequest(csszepodaniProcInfo, csszepodaniUpdateReq);
                }

                // Reached after every read, sign or upload outcome; the dialog gets the real
                // success flag while the method still returns true.
                mainForm.Dlg.SetComplete(bSuccess);
                return true;
            }
            else
            {
                mainForm.IoFunc.WriteLogFile("Certificate", "0");
                mainForm.WriteLogItemStatus(LogFlag.Error);
                bSuccess = false;
                // No data has been read yet, so the error status names the link's request.
                csszepodaniUpdateReq.idRequest = csszepodaniProcInfo.Id;
                csszepodaniUpdateReq.statusCode = "EXT_ERROR_CERT";
                await mainForm.NetFunc.UpdateRequest(csszepodaniProcInfo, csszepodaniUpdateReq);

                mainForm.Dlg.SetComplete(false);
                logger.Error("Certificate not found");
                return false;
            }
        }
        catch (Exception e)
        {
            mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
            mainForm.WriteLogItemStatus(LogFlag.Error);
            logger.Error("Error processing CSSZePodani");
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Tests one CSP key by signing a fixed UTF-8 byte string with SHA-256 and PKCS #1 v1.5 padding
    /// and discarding the signature, so success means the key can actually sign. On success the
    /// key's algorithm names go to the log file; on failure the exception message does.
    /// </summary>
    internal bool GetCSPRSAProvider(RSACryptoServiceProvider signKey)
    {
        try
        {
            // DO NOT DELETE THIS!
            byte[] platform = Encoding.UTF8.GetBytes("TORTEREX");
            signKey.SignData(platform, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            string test = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;
            mainForm.IoFunc.WriteLogFile("CSP RSA: ", test);
            return true;
        }
        catch (Exception e)
        {
            mainForm.IoFunc.WriteLogFile("CSP RSA: ", e.Message);
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    ///   Return first CSP RSA provider from CertificateRSAList
    /// </summary>
    /// <param name="cspRSAList"></param>
    /// <param name="cspRSA"></param>
    /// <returns></returns>
    internal bool GetCSPRSAProvider(ref List<RSACryptoServiceProvider> cspRSAList, ref RSACryptoServiceProvider cspRSA)
    {
        try
        {
            // Keys are tried in list order and the first that passes the test signing wins. An
            // empty list, or a list where every key fails, returns false and leaves cspRSA
            // unchanged.
            foreach (RSACryptoServiceProvider item in cspRSAList)
            {
                if (GetCSPRSAProvider(item))
                {
                    cspRSA = item;
                    return true;
                }
            }

            logger.Error("No suitable CSP RSA provider found.");
            return false;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Adds the certificate's RSA private key to the list; a certificate without a private key, or
    /// with a non-RSA key, returns false and adds nothing.
    /// </summary>
    private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
    {
        try
        {
            RSA? sRSA = sCertificate.GetRSAPrivateKey();
            if (sRSA == null) return false;

            cspRsaList.Add(sRSA);
            return true;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Uses the same GetRSAPrivateKey lookup and add as InsertStandardCertificateProvider.
    /// </summary>
    private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
    {
        try
        {
            RSA? sRSA = sCertificate.GetRSAPrivateKey();
            if (sRSA == null) return false;

            cspRsaList.Add(sRSA);
            return true;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, so true only means the list holds at least
    /// one key afterwards, which can include keys that were there before the call.
    /// </summary>
    internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
    {
        try
        {
            // Standard CSP RSA Provider
            InsertStandardCertificateProvider(sCertificate, ref cspRsaList);

            InsertSmartReaderProvider(sCertificate, ref cspRsaList);
            return cspRsaList.Count > 0;
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }

    // CMS / PKCS #7 construction
    public static byte[] Sign(byte[] content, X509Certificate2 signer)
    {
        // Passing true makes the CMS detached: the encoded result holds the signature and signer
        // data but not the content, so a verifier must supply the original bytes.
        SignedCms cms = new(new ContentInfo(content), true);
        CmsSigner cmsSigner = new(signer);
        cmsSigner.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"); // sha256 (nist verified)
        // With silent set to false, ComputeSignature may prompt the user, for example for a
        // smart-card PIN, instead of failing.
        cms.ComputeSignature(cmsSigner, false);
        // Encode returns the DER-encoded SignedData structure.
        return cms.Encode();
    }


    /// <summary>
    /// Decodes the base64 input, signs the raw bytes with the static overload and returns the
    /// signature as base64 through outputXML. The data is handled as opaque bytes and is never
    /// parsed as XML. Invalid base64 or a signing failure is logged and rethrown.
    /// </summary>
    internal bool Sign(X509Certificate2 sCertificate, string sourceXML, ref string outputXML)
    {
        try
        {
            byte[] testnew = Sign(Convert.FromBase64String(sourceXML), sCertificate);
            outputXML = Convert.ToBase64String(testnew);

            return !string.IsNullOrEmpty(outputXML);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            throw;
        }
    }

    #endregion
    #region Local storage

    /// <summary>
    /// Builds a SIGN_STORE settings record that ties the certificate's thumbprint, end of validity
    /// and display name to the owner id from the downloaded data. It sends the record through the
    /// network helper and returns that helper's result, or false on an exception.
    /// </summary>
    internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, CSSZePodaniProcessInfo csszepodaniProcInfo, Guid idOwner)
    {
        try
        {
            SignatureSettings ssetSave = new();
            ssetSave.IdUser = idOwner;
            ssetSave.CodeType = "SIGN_STORE";
            // The certificate name is written straight into the ProfileName field by reference.
            // When no name can be read, a localized fallback is used: built-in resources when
            // LocalRes is set, otherwise the language file for the app language.
            if (!mainForm.CertFunc.GetCertificateName(ref cCertificate, ref ssetSave.ProfileName))
                ssetSave.ProfileName = MainForm.param.LocalRes ? Properties.Resources.ELECTRONIC_PRESCRIPTION : mainForm.ExFunc.GetXmlLocalizedString(mainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", MainForm.param.AppLng);

            // Location is fixed to CURRENT_USER and Position to 1 for every record saved here.
            ssetSave.ParamLocation = "CURRENT_USER";
            ssetSave.ParamThumbprint = cCertificate.Thumbprint;
            ssetSave.ValidUntil = cCertificate.NotAfter;

            ssetSave.Position = 1;
            return await mainForm.NetFunc.SaveSignatureSettings(csszepodaniProcInfo, ssetSave);
        }
        catch (Exception e)
        {
            logger.Fatal(e);
            return false;
        }
    }
    #endregion
}
