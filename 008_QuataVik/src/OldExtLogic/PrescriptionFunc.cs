/*
 * Signs a prescription XML document with the user's certificate and reports the result to the
 * server. ProcessPrescription runs the whole flow. It gets a certificate, downloads Base64 data,
 * decodes it and signs it with SignXmlFile. It then re-encodes the result, uploads it with status
 * EXT_SIGNED and saves signature settings. A missing certificate, a failed read or a failed
 * signature uploads an error status instead. SignXmlFile builds a list of candidate RSA keys from
 * the certificate, uses the first key that can sign a test payload, and appends an enveloped
 * XML-DSig signature. Every collaborator is reached through the MainForm given to the constructor.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Xml;
using QuataVik.Properties;

namespace QuataVik.OldExtLogic
{
    internal class PrescriptionFunc
    {
        /// <summary>
        /// Supplies every helper used here (CertFunc, NetFunc, IoFunc, ExFunc, Dlg) and the
        /// progress log; it is assigned once in the constructor.
        /// </summary>
        private readonly MainForm _mainForm;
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

        /// <summary>
        /// Hands the prescription info to the certificate helper as a CertProcessInfo. Any
        /// exception is logged and turned into false instead of propagating.
        /// </summary>
        internal async Task<bool> ViewCertificateInfo(PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                CertProcessInfo certProcInfo = prescriptionProcInfo;
                return await _mainForm.CertFunc.ViewCertificateInfo(certProcInfo);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true whenever a certificate was found and the flow reached SetComplete, even if
        /// reading, signing or uploading failed; the real outcome is passed as bSuccess to
        /// Dlg.SetComplete. It returns false for a missing certificate, a decode or encode failure,
        /// or an exception. The decode and encode failures return before SetComplete and send no
        /// status to the server.
        /// </summary>
        internal async Task<bool> ProcessPrescription(PrescriptionProcessInfo prescriptionProcInfo)
        {

            try
            {
                bool bSuccess = true;
                string expireDate = string.Empty;
                string cName = string.Empty;
                string signedXml = string.Empty;
                string dataEncoded = string.Empty;
                string dataPlain = string.Empty;
                X509Certificate2 sCertificate = null;
                PrescriptionReadDataResponse prescriptionRequestItem = new PrescriptionReadDataResponse();
                UpdatePrescriptionRequest prescriptionUpdateReq = new UpdatePrescriptionRequest();

                _mainForm.WriteLogItem(LogFlag.SignInit);

                // The certificate variable goes in as null and the helper returns the one to use;
                // a null result leads to the EXT_ERROR_CERT branch at the end.
                sCertificate = await _mainForm.CertFunc.GetCerfificate(sCertificate, prescriptionProcInfo);
                if (sCertificate != null)
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Success);

                    if (_mainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    {
                        _mainForm.WriteLogItem(LogFlag.SignCertificate, cName);
                    }

                    // A failed expiration check only logs a notice carrying expireDate; signing
                    // still goes ahead with the same certificate.
                    if (!_mainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref prescriptionProcInfo, ref expireDate))
                    {
                        _mainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);
                    }

                    _mainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);

                    _mainForm.WriteLogItem(LogFlag.PrescriptionDataDownload);
                    if (await _mainForm.NetFunc.ReadData(prescriptionProcInfo, prescriptionRequestItem))
                    {
                        _mainForm.IoFunc.WriteLogFile("ReadData", (prescriptionRequestItem.SourceXml.Length).ToString());
                        _mainForm.WriteLogItemStatus(LogFlag.Success);

                        // SourceXml arrives Base64-encoded; after decoding, the plain XML replaces
                        // it in the response object and is what gets signed.
                        dataEncoded = prescriptionRequestItem.SourceXml;

                        if (!_mainForm.ExFunc.DecodeBase64Data(ref dataEncoded, ref dataPlain))
                        {
                            _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "0");
                            logger.Error("DecodeBase64Data failed.");
                            return false;
                        }
                        _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "1");

                        prescriptionRequestItem.SourceXml = dataPlain;
                        // Both counters stay at 1 here and only feed the progress log entries.
                        int itemCount = 1;
                        int trialCount = 1;
                        _mainForm.WriteLogItem(LogFlag.PrescriptionSignature, itemCount, trialCount);

                        if (SignXmlFile(sCertificate, dataPlain, ref signedXml))
                        {
                            _mainForm.IoFunc.WriteLogFile("SignXMLFile", (signedXml.Length).ToString());
                            _mainForm.WriteLogItemStatus(LogFlag.Success);

                            // The signed XML is Base64-encoded again, so the upload uses the same
                            // encoding as the downloaded data.
                            dataEncoded = _mainForm.ExFunc.Base64Encode(signedXml);
                            if (string.IsNullOrEmpty(dataEncoded))
                            {
                                _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "0");
                                logger.Error("Base64Encode returned empty.");
                                return false;
                            }

                            _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "1");

                            // The success upload names the request id returned by ReadData.
                            prescriptionUpdateReq.IdRequest = prescriptionRequestItem.IdRequest;
                            prescriptionUpdateReq.OutputXml = dataEncoded;
                            prescriptionUpdateReq.StatusCode = "EXT_SIGNED";

                            _mainForm.WriteLogItem(LogFlag.PrescriptionDataUpload, itemCount, trialCount);
                            if (await _mainForm.NetFunc.UpdateRequest(prescriptionProcInfo, prescriptionUpdateReq))
                            {
                                _mainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
                                _mainForm.WriteLogItemStatus(LogFlag.Success);

                                // Settings are saved only after a successful upload, and their
                                // returned bool does not change bSuccess.
                                await SaveSignatureSettings(sCertificate, prescriptionProcInfo, prescriptionRequestItem.IdOwner);
                            }
                            else
                            {
                                _mainForm.IoFunc.WriteLogFile("UpdateRequest", "0");
                                _mainForm.WriteLogItemStatus(LogFlag.Error);
                                logger.Error("UpdateRequest failed.");
                                bSuccess = false;
                            }
                        }
                        else
                        {
                            _mainForm.IoFunc.WriteLogFile("SignXMLFile", "0");
                            _mainForm.WriteLogItemStatus(LogFlag.Error);
                            logger.Error("SignXmlFile failed.");
                            bSuccess = false;

                            // Data was read on this path, so the error status uses the id from the
                            // read response rather than the link's id.
                            prescriptionUpdateReq.IdRequest = prescriptionRequestItem.IdRequest;
                            prescriptionUpdateReq.StatusCode = "EXT_ERROR_SIGN";
                            await _mainForm.NetFunc.UpdateRequest(prescriptionProcInfo, prescriptionUpdateReq);
                        }
                    }
                    else
                    {
                        _mainForm.IoFunc.WriteLogFile("ReadData", "0");
                        _mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Error("ReadData failed.");
                        bSuccess = false;

                        // When ReadData fails, no data was read into the response, so the error
                        // status names the link's request.
                        prescriptionUpdateReq.IdRequest = prescriptionProcInfo.Id;
                        prescriptionUpdateReq.StatusCode = "EXT_ERROR_READ";
                        await _mainForm.NetFunc.UpdateRequest(prescriptionProcInfo, prescriptionUpdateReq);
                    }

                    // Also reached after a read, sign or upload failure; bSuccess carries the
                    // outcome while the method still returns true.
                    _mainForm.Dlg.SetComplete(bSuccess);
                    return true;
                }
                else
                {
                    _mainForm.IoFunc.WriteLogFile("Certificate", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("Certificate is null in ProcessPrescription.");
                    bSuccess = false;


                    // No data has been read on this path, so the error status names the
                    // link's request.
                    prescriptionUpdateReq.IdRequest = prescriptionProcInfo.Id;
                    prescriptionUpdateReq.StatusCode = "EXT_ERROR_CERT";
                    await _mainForm.NetFunc.UpdateRequest(prescriptionProcInfo, prescriptionUpdateReq);

                    _mainForm.Dlg.SetComplete(false);
                    logger.Error("ProcessPrescription returning false.");
                    return false;
                }
            }
            catch (Exception)
            {
                // Exceptions set ErrorDataProcess on the form. No error status is sent to the
                // server from this path.
                _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal("Unhandled exception in ProcessPrescription.");
                return false;
            }
        }

        /// <summary>
        /// Tests whether a key can sign by signing a fixed UTF-8 string with SHA-256 and PKCS#1
        /// v1.5 padding, then discards the signature. Any exception counts as an unusable key and
        /// returns false. On success the key's SignatureAlgorithm and KeyExchangeAlgorithm are
        /// written to the log file.
        /// </summary>
        internal bool GetCsprsaProvider(RSA signKey)
        {
            try
            {
                signKey.SignData(System.Text.Encoding.UTF8.GetBytes("TORTEREX"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                string csprsaInfo = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;
                
                _mainForm.IoFunc.WriteLogFile("CSP RSA: ", csprsaInfo);
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("CSP RSA: ", ex.Message);
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the first key, in list order, that passes the signing test and hands it back
        /// through cspRsa. An empty list, or one where every key fails, returns false and leaves
        /// cspRsa unchanged.
        /// </summary>
        internal bool GetCsprsaProvider(ref List<RSA> cspRsaList, ref RSA cspRsa)
        {
            try
            {
                foreach (var sourceProvider in cspRsaList)
                {
                    if (GetCsprsaProvider(sourceProvider))
                    {
                        cspRsa = sourceProvider;
                        return true;
                    }
                }
                logger.Error("No valid CSP RSA provider found.");
                return false;
            }
            catch
            {
                logger.Fatal("Exception in GetCsprsaProvider list overload.");
                return false;
            }
        }

        /// <summary>
        /// Adds the certificate's RSA private key to the list. If GetRSAPrivateKey yields null,
        /// nothing is added and the method returns false.
        /// </summary>
        private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                RSA aspRsa = sCertificate.GetRSAPrivateKey();
                if (aspRsa == null) return false;
                cspRsaList.Add(aspRsa);
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes the same GetRSAPrivateKey call as InsertStandardCertificateProvider, so a second
        /// key object from the same certificate is appended after the first.
        /// </summary>
        private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                RSA aspRsa = sCertificate.GetRSAPrivateKey();
                if (aspRsa == null) return false;
                cspRsaList.Add(aspRsa);
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// The results of both inserts are ignored; success only means the list holds at least one
        /// key, and keys already in the list before the call count too.
        /// </summary>
        internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {



            try
            {
                // The insertion order decides which key GetCsprsaProvider tries first.
                InsertStandardCertificateProvider(sCertificate, ref cspRsaList);
                InsertSmartReaderProvider(sCertificate, ref cspRsaList);

                bool ok = cspRsaList.Count > 0;
                if (!ok) logger.Error("Csprsa list is empty.");
                return ok;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }

        }

        /// <summary>
        /// Signs the whole document. The empty Uri references the root, and the enveloped transform
        /// keeps the signature out of its own digest. It uses RSA-SHA256, a SHA-256 digest and
        /// exclusive canonicalization with comments. KeyInfo carries the certificate and its
        /// subject name. On success outputXml holds the document with the signature added as the
        /// root's last child. Any failure logs and returns false.
        /// </summary>
        internal bool SignXmlFile(X509Certificate2 sCertificate, string sourceXml, ref string outputXml)
        {
            try
            {
                // Registers the RSA-SHA256 signature description under its URI so the signature
                // method set below can be resolved; the registration runs on every call.
                CryptoConfig.AddAlgorithm(typeof(Rsapkcs1Sha256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");

                List<RSA> cspRsaList = new List<RSA>();
                RSA cspRsa = null;

                if (!InitCsprsaList(sCertificate, ref cspRsaList))
                {
                    logger.Error("InitCsprsaList failed.");
                    return false;
                }

                if (!GetCsprsaProvider(ref cspRsaList, ref cspRsa))
                {
                    logger.Error("GetCsprsaProvider failed.");
                    return false;
                }

                XmlDocument xmlDoc = new XmlDocument();
                // Whitespace is kept so the text that is output matches the nodes that were
                // digested and canonicalized.
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.LoadXml(sourceXml);

                CustomSignedXml signedXml = new CustomSignedXml(xmlDoc);
                signedXml.SigningKey = cspRsa;
                // The URIs here must match the registered description and the digest algorithm, or
                // ComputeSignature cannot resolve them.
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";

                Reference reference = new Reference();
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.Uri = "";
                reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

                signedXml.AddReference(reference);

                KeyInfo keyInfo = new KeyInfo();
                KeyInfoX509Data keyInfoData = new KeyInfoX509Data(sCertificate);
                var clearCertName = sCertificate.SubjectName.Name;
                keyInfoData.AddSubjectName(clearCertName);
                keyInfo.AddClause(keyInfoData);

                signedXml.KeyInfo = keyInfo;

                XmlElement xmlDigitalSignature;
                try
                {
                    // The "ds" prefix must match the one passed to GetXml, because SignedInfo is
                    // canonicalized with that prefix when it is signed.
                    signedXml.ComputeSignature("ds");
                }
                catch (Exception ex)
                {
                    logger.Fatal(ex);
                    throw;
                }
                xmlDigitalSignature = signedXml.GetXml("ds");

                // ImportNode copies the signature element into xmlDoc so it can be appended under
                // the root element.
                xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                outputXml = xmlDoc.OuterXml;

                // An empty serialization is treated as a signing failure.
                bool ok = !string.IsNullOrEmpty(outputXml);
                if (!ok) logger.Error("Signed XML output is empty.");
                return ok;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SignXMLFile-EXCEPTION", ex.Message);
                logger.Fatal(ex);
                return false;
            }

        }

        /// <summary>
        /// Stores the certificate as a signature profile for the request owner. The profile records
        /// the code type SIGN_STORE, the location CURRENT_USER, position 1, the thumbprint and
        /// NotAfter as the expiry. It returns the server call's result, or false on an exception.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, PrescriptionProcessInfo prescriptionProcInfo, Guid idOwner)
        {
            try
            {
                SignatureSettings signatureSettings = new SignatureSettings();

                signatureSettings.IdUser = idOwner;
                signatureSettings.CodeType = "SIGN_STORE";
                // ProfileName is filled by reference from the certificate name. If that fails, the
                // text for ELECTRONIC_PRESCRIPTION is taken from the built-in resources when
                // LocalRes is set, and otherwise from the language file in the configured
                // language.
                if (!_mainForm.CertFunc.GetCertificateName(ref cCertificate, ref signatureSettings.ProfileName))
                {
                    signatureSettings.ProfileName = MainForm.param.LocalRes ? Resources.ELECTRONIC_PRESCRIPTION : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", MainForm.param.AppLng);
                }
                signatureSettings.ParamLocation = "CURRENT_USER";
                signatureSettings.ParamThumbprint = cCertificate.Thumbprint;
                signatureSettings.ValidUntil = cCertificate.NotAfter;
                signatureSettings.Position = 1;

                return await _mainForm.NetFunc.SaveSignatureSettings(prescriptionProcInfo, signatureSettings);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
