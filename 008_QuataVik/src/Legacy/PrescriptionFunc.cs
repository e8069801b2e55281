/*
 * Runs one prescription signing job through a host form: it gets a certificate from the form's
 * certificate helper, downloads the prescription data and Base64-decodes it. It then signs the
 * data as an enveloped RSA-SHA256 XML signature, re-encodes it, uploads it with a status code, and
 * stores the certificate as the owner's signature settings. Server calls, file log entries and
 * dialog updates all go through the MainForm given to the constructor, which is the only
 * per-instance state. Failures at the certificate, read and sign steps send an error status to the
 * server before false is returned.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Newtonsoft.Json;
using NLog;
using QuataVik;
using QuataVik.Services.Logging;
using QuataVik.Legacy.Sign;
using QuataVik.Properties;

namespace QuataVik.Legacy
{
    internal class PrescriptionFunc
    {
        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

        private readonly MainForm _mainForm;
        /// <summary>
        /// Every member reaches the form through this property, so a null form passed to the
        /// constructor is stored without complaint and only fails here, as
        /// InvalidOperationException, on first use.
        /// </summary>
        private MainForm LegacyMainForm => _mainForm ?? throw new InvalidOperationException("PrescriptionFunc requires MainForm.");

        internal PrescriptionFunc(MainForm mForm)
        {
            try
            {
                _mainForm = mForm;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #region PROCESS PRESCRIPTION REQUEST

        /// <summary>
        /// Passes the prescription info to the form's certificate helper as a CertProcessInfo and
        /// returns that helper's answer; any exception is logged and becomes false.
        /// </summary>
        internal async Task<bool> ViewCertificateInfo(PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                CertProcessInfo processInfo = prescriptionProcInfo;
                return await LegacyMainForm.CertFunc.ViewCertificateInfo(processInfo);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                return false;
            }
        }

        /// <summary>
        /// Returns true once reading, signing and upload succeeded; that outcome also goes to
        /// Dlg.SetComplete. Returns false when any of them or the certificate failed, decoding
        /// or encoding failed, or an exception was thrown.
        /// </summary>
        internal async Task<bool> ProcessPrescription(PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                // bSuccess starts true and is cleared only by the upload, sign, read and
                // certificate failure branches; it is the value that SetComplete and the return
                // report.
                bool bSuccess = true;

                // The certificate helper fills expireDate and cName through ref; dataBase64 first
                // holds the downloaded payload and later the re-encoded signed XML.
                string expireDate = string.Empty;
                string cName = string.Empty;

                string signedXml = string.Empty;
                string dataBase64 = string.Empty;
                string dataPlain = string.Empty;

                X509Certificate2? sCertificate = null;

                PrescriptionReadDataResponse prescriptionRequestItem = new PrescriptionReadDataResponse();
                UpdatePrescriptionRequest prescriptionUpdateReq = new UpdatePrescriptionRequest();

                // Init signing certificate --> BEGIN
                LegacyMainForm.WriteLogItem(LogFlag.SignInit);

                // GetCerfificate is handed the still-null variable and returns the certificate to
                // sign with, or null, which sends the flow to the EXT_ERROR_CERT branch.
                sCertificate = await LegacyMainForm.CertFunc.GetCerfificate(sCertificate, prescriptionProcInfo);

                if (sCertificate != null)
                {
                    LegacyMainForm.WriteLogItemStatus(LogFlag.Success);

                    // A failed name lookup only skips this log entry; signing goes on.
                    if (LegacyMainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    {
                        LegacyMainForm.WriteLogItem(LogFlag.SignCertificate, cName);
                    }

                    // A false result only logs a notice carrying expireDate; it does not stop the
                    // job.
                    if (!LegacyMainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref prescriptionProcInfo, ref expireDate))
                    {
                        LegacyMainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);
                    }

                    LegacyMainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);

                    // Data to sign --> BEGIN
                    LegacyMainForm.WriteLogItem(LogFlag.PrescriptionDataDownload);

                    // ReadPrescriptionDataAsync fills prescriptionRequestItem in place; its
                    // SourceXml arrives Base64-encoded, and its IdRequest and IdOwner are reused
                    // for the upload and the settings save.
                    if (await LegacyMainForm.ReadPrescriptionDataAsync(prescriptionProcInfo, prescriptionRequestItem))
                    {
                        string readSource = prescriptionRequestItem.SourceXml ?? string.Empty;
                        LegacyMainForm.IoFunc.WriteLogFile("ReadData", readSource.Length.ToString());
                        LegacyMainForm.WriteLogItemStatus(LogFlag.Success);

                        dataBase64 = readSource;

                        // A decode failure returns at once, without an error status upload and
                        // without Dlg.SetComplete, unlike the read, sign and certificate failures.
                        if (!LegacyMainForm.ExFunc.DecodeBase64Data(ref dataBase64, ref dataPlain))
                        {
                            LegacyMainForm.IoFunc.WriteLogFile("DecodeSourceXML", "0");
                            logger.Fatal("DecodeBase64Data failed.");
                            return false;
                        }

                        LegacyMainForm.IoFunc.WriteLogFile("DecodeSourceXML", "1");

                        // The decoded XML replaces the Base64 text on the response object;
                        // dataPlain is the text that gets signed.
                        prescriptionRequestItem.SourceXml = dataPlain;

                        LegacyMainForm.WriteLogItem(LogFlag.PrescriptionSignature, 1, 1);

                        if (SignXmlFile(sCertificate, dataPlain, ref signedXml))
                        {
                            LegacyMainForm.IoFunc.WriteLogFile("SignXMLFile", signedXml.Length.ToString());
                            LegacyMainForm.WriteLogItemStatus(LogFlag.Success);

                            dataBase64 = LegacyMainForm.ExFunc.Base64Encode(signedXml);

                            // An empty encoding result ends the job the same way as a decode
                            // failure: false is returned with no status upload and no SetComplete.
                            if (string.IsNullOrEmpty(dataBase64))
                            {
                                LegacyMainForm.IoFunc.WriteLogFile("EncodeOutputXML", "0");
                                logger.Fatal("Base64Encode returned empty.");
                                return false;
                            }

                            LegacyMainForm.IoFunc.WriteLogFile("EncodeOutputXML", "1");

                            prescriptionUpdateReq.IdRequest = prescriptionRequestItem.IdRequest;
                            prescriptionUpdateReq.OutputXml = dataBase64;
                            // EXT_SIGNED marks success; the failure paths below send
                            // EXT_ERROR_SIGN, EXT_ERROR_READ or EXT_ERROR_CERT with no OutputXml.
                            prescriptionUpdateReq.StatusCode = "EXT_SIGNED";

                            LegacyMainForm.WriteLogItem(LogFlag.PrescriptionDataUpload, 1, 1);

                            if (await LegacyMainForm.UpdatePrescriptionRequestAsync(prescriptionProcInfo, prescriptionUpdateReq))
                            {
                                LegacyMainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
                                LegacyMainForm.WriteLogItemStatus(LogFlag.Success);

                                // The settings save runs only after a successful upload, and its
                                // result is not checked, so bSuccess stays true even if the save
                                // fails.
                                await SaveSignatureSettings(sCertificate, prescriptionProcInfo, prescriptionRequestItem.IdOwner);
                            }
                            else
                            {
                                LegacyMainForm.IoFunc.WriteLogFile("UpdateRequest", "0");
                                LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
                                logger.Fatal("UpdateRequest failed.");
                                bSuccess = false;
                            }
                        }
                        else
                        {
                            LegacyMainForm.IoFunc.WriteLogFile("SignXMLFile", "0");
                            LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
                            logger.Error("SignXmlFile failed.");
                            bSuccess = false;
                            
                            // Here the read succeeded, so the response's own IdRequest names the
                            // request; the result of this status upload is not checked.
                            prescriptionUpdateReq.IdRequest = prescriptionRequestItem.IdRequest;
                            prescriptionUpdateReq.StatusCode = "EXT_ERROR_SIGN";

                            await LegacyMainForm.UpdatePrescriptionRequestAsync(prescriptionProcInfo, prescriptionUpdateReq);
                        }
                    }
                    else
                    {
                        LegacyMainForm.IoFunc.WriteLogFile("ReadData", "0");
                        LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Fatal("ReadData failed.");
                        bSuccess = false;

                        // A failed read may leave the response without its id, so the error
                        // status names the link's request.
                        prescriptionUpdateReq.IdRequest = prescriptionProcInfo.Id;
                        prescriptionUpdateReq.StatusCode = "EXT_ERROR_READ";

                        await LegacyMainForm.UpdatePrescriptionRequestAsync(prescriptionProcInfo, prescriptionUpdateReq);
                    }

                    // Reached after the read, sign and upload branches; the two early Base64
                    // returns above never get here.
                    LegacyMainForm.Dlg.SetComplete(bSuccess);
                    return bSuccess;
                }
                else
                {
                    LegacyMainForm.IoFunc.WriteLogFile("Certificate", "0");
                    LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("Certificate is null in ProcessPrescription.");
                    bSuccess = false;

                    // No data was read yet, so the error status names the link's request.
                    prescriptionUpdateReq.IdRequest = prescriptionProcInfo.Id;
                    prescriptionUpdateReq.StatusCode = "EXT_ERROR_CERT";

                    await LegacyMainForm.UpdatePrescriptionRequestAsync(prescriptionProcInfo, prescriptionUpdateReq);

                    // This branch falls through to the final return false.
                    LegacyMainForm.Dlg.SetComplete(false);
                    logger.Error("ProcessPrescription returning false.");
                }
            }
            catch (Exception)
            {
                // Any exception lands here: the form's ReturnValue becomes ErrorDataProcess and
                // false is returned, with no SetComplete and no status upload.
                LegacyMainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                LegacyMainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal("Unhandled exception in ProcessPrescription.");
            }

            return false;
        }
        
        #endregion PROCESS PRESCRIPTION REQUEST

        #region SIGNING ACTIONS
        // FUNCTIONS FOR CERTIFICATE HANDLING
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        internal bool GetCsprsaProvider(System.Security.Cryptography.RSA signKey)
        {
            // The test signature is discarded; only whether SignData throws decides the result, so
            // a key that cannot sign returns false here.
            try
            {
                // Probe the key by signing a test payload with SHA-256 and PKCS#1 padding.
                signKey.SignData(
                    System.Text.Encoding.UTF8.GetBytes("TORTEREX"),
                    System.Security.Cryptography.HashAlgorithmName.SHA256,
                    System.Security.Cryptography.RSASignaturePadding.Pkcs1
                );

                // On success the log file gets the key's signature and key-exchange algorithm
                // names, joined by a comma.
                var signAlg = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;

                LegacyMainForm.IoFunc.WriteLogFile("CSP RSA: ", signAlg);
                return true;
            }
            catch (Exception ex)
            {
                LegacyMainForm.IoFunc.WriteLogFile("CSP RSA: ", ex.Message);

                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Walks the candidates in list order and hands back through cspRsa the first key that
        /// passes the single-key probe; an empty list, or one where every probe fails, returns
        /// false and leaves cspRsa as passed in.
        /// </summary>
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        internal bool GetCsprsaProvider(ref List<System.Security.Cryptography.RSA> cspRsaList, ref System.Security.Cryptography.RSA cspRsa)
        {
            try
            {
                foreach (var Rsa in cspRsaList)
                {
                    if (GetCsprsaProvider(Rsa))
                    {
                        cspRsa = Rsa;
                        return true;
                    }
                }

                logger.Error("No valid CSP RSA provider found.");
                return false;
            }
            catch
            {
                logger.Error("Exception in GetCsprsaProvider list overload.");
                return false;
            }
        }

        /// <summary>
        /// Adds the certificate's RSA private key to the list when there is one; a certificate
        /// without an RSA private key returns false and adds nothing.
        /// </summary>
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<System.Security.Cryptography.RSA> cspRsaList)
        {
            try
            {
                var privateKey = sCertificate.GetRSAPrivateKey();

                if (privateKey != null)
                {
                    cspRsaList.Add(privateKey);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes the same GetRSAPrivateKey call on the same certificate as
        /// InsertStandardCertificateProvider, so when both succeed the list holds two entries from
        /// one certificate, standard first.
        /// </summary>
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<System.Security.Cryptography.RSA> cspRsaList)
        {
            try
            {
                var privateKey = sCertificate.GetRSAPrivateKey();

                if (privateKey != null)
                {
                    cspRsaList.Add(privateKey);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Ignores the insert helpers' own return values and judges success only by the list being
        /// non-empty afterwards; starting from an empty list, Count ends at 0, 1 or 2.
        /// </summary>
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<System.Security.Cryptography.RSA> cspRsaList)
        {
            try
            {
                InsertStandardCertificateProvider(sCertificate, ref cspRsaList);
                InsertSmartReaderProvider(sCertificate, ref cspRsaList);

                var hasProviders = cspRsaList.Count > 0;
                if (!hasProviders)
                {
                    logger.Error("Csprsa list is empty.");
                }

                return hasProviders;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        #pragma warning disable SYSLIB0021
        /// <summary>
        /// Signs sourceXml as an enveloped XML signature. The key comes from InitCsprsaList and the
        /// list overload of GetCsprsaProvider, and SignedInfo uses RSA-SHA256 with exclusive
        /// canonicalization with comments. A single SHA-256 reference is added, and KeyInfo carries
        /// the certificate and its subject name. The signature is appended as the root's last
        /// child, and outputXml is assigned only once it is in place.
        /// </summary>
        [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
        internal bool SignXmlFile(X509Certificate2 sCertificate, string sourceXml, ref string outputXml)
        {

            try
            {
                // Blank input is rejected before any key work; other malformed XML throws in
                // LoadXml and ends in the outer catch.
                if (string.IsNullOrWhiteSpace(sourceXml))
                {
                    logger.Fatal("SignXmlFile called with empty XML.");
                    return false;
                }

                // Registers the description type under the RSA-SHA256 signature URI so that the
                // signature method set below can be resolved; this runs again on every call.
                System.Security.Cryptography.CryptoConfig.AddAlgorithm(
                    typeof(Rsapkcs1Sha256SignatureDescription),
                    new string[] { "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" }
                );

                List<System.Security.Cryptography.RSA> csprsaList = new List<System.Security.Cryptography.RSA>();

                System.Security.Cryptography.RSA? csprsa = null;

                if (!InitCsprsaList(sCertificate, ref csprsaList))
                {
                    logger.Error("InitCsprsaList failed.");
                    return false;
                }

                if (!GetCsprsaProvider(ref csprsaList, ref csprsa))
                {
                    logger.Error("GetCsprsaProvider failed.");
                    return false;
                }

                var xmldoc = new System.Xml.XmlDocument();
                // Whitespace is kept as loaded so the canonical form that gets digested matches
                // the text written to outputXml.
                xmldoc.PreserveWhitespace = true;
                xmldoc.LoadXml(sourceXml);

                var customSignedXml = new CustomSignedXml(xmldoc);
                customSignedXml.SigningKey = csprsa;

                var signedInfo = customSignedXml.SignedInfo;

                if (signedInfo == null)
                {
                    logger.Fatal("Signed XML metadata is missing.");
                    return false;
                }

                signedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                signedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";

                var reference = new System.Security.Cryptography.Xml.Reference();
                // The enveloped transform keeps the Signature element, which is appended to this
                // same document later, out of its own digest.
                reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
                reference.Uri = "";
                reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                customSignedXml.AddReference(reference);

                var keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
                var keyInfoX509Data = new System.Security.Cryptography.Xml.KeyInfoX509Data(sCertificate);
                var certificateSubject = sCertificate.SubjectName.Name;

                if (!string.IsNullOrEmpty(certificateSubject))
                {
                    keyInfoX509Data.AddSubjectName(certificateSubject);
                }

                keyInfo.AddClause(keyInfoX509Data);
                customSignedXml.KeyInfo = keyInfo;

                // An exception from ComputeSignature is logged here and rethrown, so the outer
                // catch logs it again, writes it to the log file and returns false.
                try
                {
                    customSignedXml.ComputeSignature("ds");
                }
                catch (Exception signex)
                {
                    logger.Error(signex);
                    throw;
                }

                var signatureElement = customSignedXml.GetXml("ds");

                var documentRoot = xmldoc.DocumentElement;
                if (documentRoot == null)
                {
                    logger.Fatal("SignXmlFile missing document root element.");
                    return false;
                }

                // ImportNode with deep set to true brings the signature element and its subtree
                // into xmldoc, because AppendChild needs a node owned by that document.
                documentRoot.AppendChild(xmldoc.ImportNode(signatureElement, true));

                outputXml = xmldoc.OuterXml;
                var outputReady = !string.IsNullOrEmpty(outputXml);
                if (!outputReady)
                {
                    logger.Fatal("Signed XML output is empty.");
                }

                return outputReady;
            }
            catch (Exception ex)
            {
                LegacyMainForm.IoFunc.WriteLogFile("SignXMLFile-EXCEPTION", ex.Message);
                logger.Error(ex);
                return false;
            }
        }
        #pragma warning restore SYSLIB0021
        #endregion SIGNING ACTIONS

        #region PROCESSING ACTIONS
        /// <summary>
        /// Builds a SIGN_STORE settings record for the document's owner from the signing
        /// certificate. The record takes the certificate's name as profile, CURRENT_USER as
        /// location, its thumbprint, NotAfter as expiry and position 1. It then saves the record
        /// through the form and returns that call's result; exceptions give false.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, PrescriptionProcessInfo prescriptionProcInfo, Guid idOwner)
        {
            try
            {
                SignatureSettings signSettings = new SignatureSettings();

                signSettings.IdUser = idOwner;
                signSettings.CodeType = "SIGN_STORE";

                // GetCertificateName writes straight into the ProfileName field through ref. If it
                // reports failure, the name falls back to the localized ELECTRONIC_PRESCRIPTION
                // text: from embedded resources when UseLocalResources is set, otherwise from the
                // language file for the current language.
                if (!LegacyMainForm.CertFunc.GetCertificateName(ref cCertificate, ref signSettings.ProfileName))
                {
                    signSettings.ProfileName = LegacyMainForm.UseLocalResources ?
                        Properties.Resources.ELECTRONIC_PRESCRIPTION :
                        LegacyMainForm.ExFunc.GetXmlLocalizedString(LegacyMainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", LegacyMainForm.CurrentLanguage);
                }

                signSettings.ParamLocation = "CURRENT_USER";
                signSettings.ParamThumbprint = cCertificate.Thumbprint;
                signSettings.ValidUntil = cCertificate.NotAfter;
                signSettings.Position = 1;

                return await LegacyMainForm.SavePrescriptionSignatureSettingsAsync(prescriptionProcInfo, signSettings);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
        #endregion PROCESSING ACTIONS
    }
}
