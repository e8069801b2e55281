/*
 * Signs an electronic prescription XML document fetched from a web service and posts the result
 * back, using the certificate, network, file-log, dialog and logging helpers reached through the
 * main form. ProcessEpoukaz drives the flow in order: pick a certificate, download the base64
 * source XML, decode it, sign it with SignXmlFile, re-encode it, upload it with status EXT_SIGNED,
 * then save the certificate as a signature profile. Certificate, download and signing failures
 * upload an error status instead of the signed document. SignXmlFile gathers candidate RSA private
 * keys through InitCsprsaList, probes them with GetCsprsaProvider and uses the first one that can
 * sign for an enveloped XML-DSig signature.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using QuataVik.Properties;

namespace QuataVik.OldExtLogic
{
    internal class EpoukazFunc
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set once in the constructor and never replaced; every instance method reaches the other
        /// helpers through it, so it must be non-null before any call.
        /// </summary>
        private readonly MainForm _mainForm;

        internal EpoukazFunc(MainForm mForm)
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
        /// The process info is assigned to a CertProcessInfo variable, so EpoukazProcessInfo must
        /// convert to that type. Any exception from the certificate viewer is logged and reported
        /// as false.
        /// </summary>
        internal async Task<bool> ViewCertificateInfo(EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                // View Certificate Info
                CertProcessInfo certProcInfo = epoukazProcInfo;
                return await _mainForm.CertFunc.ViewCertificateInfo(certProcInfo);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// The return value only says whether a certificate was obtained and the run ended
        /// normally. Once a certificate exists, download, signing and upload outcomes are reported
        /// through Dlg.SetComplete(bSuccess), and the method still returns true. It returns false
        /// when there is no certificate, when base64 decoding or encoding fails, or on any
        /// exception.
        /// </summary>
        internal async Task<bool> ProcessEpoukaz(EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                // Starts true and is only cleared by failure branches; it feeds SetComplete, not
                // the return value.
                bool bSuccess = true;
                var expireDate = string.Empty;
                var cName = string.Empty;
                var signedXml = string.Empty;

                var sourceXml = string.Empty;
                var dataPlain = string.Empty; // result of base64encode
                System.Security.Cryptography.X509Certificates.X509Certificate2 sCertificate = null;
                var epoukazRequestItem = new EpoukazReadDataResponse();
                var epoukazUpdateReq = new UpdateEpoukazRequest();

                _mainForm.WriteLogItem(LogFlag.SignInit);

                // Certificate select
                sCertificate = await _mainForm.CertFunc.GetCerfificate(sCertificate, epoukazProcInfo);
                if (sCertificate != null)
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Success);

                    // A failed name lookup only skips this log entry; processing continues.
                    if (_mainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    {
                        _mainForm.WriteLogItem(LogFlag.SignCertificate, cName);
                    }

                    // A failed expiry check only logs a notice with the expiry date; signing still
                    // goes ahead with this certificate.
                    if (_mainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref epoukazProcInfo, ref expireDate) == false)
                    {
                        _mainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);
                    }

                    _mainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);
                    _mainForm.WriteLogItem(LogFlag.EpoukazDataDownload);

                    // Get EPrescription source XML file from Internet
                    if (await _mainForm.NetFunc.ReadData(epoukazProcInfo, epoukazRequestItem))
                    {
                        // Logs the length of the still-encoded payload. A null SourceXml would
                        // throw here and end in the outer catch.
                        _mainForm.IoFunc.WriteLogFile("ReadData", epoukazRequestItem.SourceXml.Length.ToString());
                        _mainForm.WriteLogItemStatus(LogFlag.Success);

                        // base64decode item.SourceXml
                        sourceXml = epoukazRequestItem.SourceXml;
                        // Decoding works through the two refs: sourceXml holds the base64 text and
                        // dataPlain receives the decoded XML, which then replaces SourceXml on the
                        // response object.
                        if (_mainForm.ExFunc.DecodeBase64Data(ref sourceXml, ref dataPlain) == false)
                        {
                            _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "0");
                            logger.Error("DecodeBase64Data failed.");
                            // Leaves without uploading an error status and without calling
                            // SetComplete.
                            return false;
                        }
                        else
                        {
                            _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "1");
                            epoukazRequestItem.SourceXml = dataPlain;
                        }

                        // Sign EPrescription source XML file with private certificate
                        _mainForm.WriteLogItem(LogFlag.EpoukazSignature, 1, 1);
                        // Signs the decoded text, not the base64 payload.
                        if (SignXmlFile(sCertificate, dataPlain, ref signedXml))
                        {
                            _mainForm.IoFunc.WriteLogFile("SignXMLFile", signedXml.Length.ToString());
                            _mainForm.WriteLogItemStatus(LogFlag.Success);

                            // base64encode result
                            sourceXml = _mainForm.ExFunc.Base64Encode(signedXml);
                            if (string.IsNullOrEmpty(sourceXml))
                            {
                                _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "0");
                                logger.Error("Base64Encode returned empty.");
                                return false;
                            }
                            _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "1");

                            // Post Electronic Prescription signed item to Internet
                            epoukazUpdateReq.IdRequest = epoukazRequestItem.IdRequest;
                            epoukazUpdateReq.OutputXml = sourceXml;
                            epoukazUpdateReq.StatusCode = "EXT_SIGNED";

                            _mainForm.WriteLogItem(LogFlag.EpoukazDataUpload, 1, 1);

                            if (await _mainForm.NetFunc.UpdateRequest(epoukazProcInfo, epoukazUpdateReq))
                            {
                                _mainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
                                _mainForm.WriteLogItemStatus(LogFlag.Success);

                                // The result of saving the profile is ignored, so its failure does
                                // not change bSuccess.
                                await SaveSignatureSettings(sCertificate, epoukazProcInfo, epoukazRequestItem.IdOwner);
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

                            // Post Electronic Prescription ERROR item to Internet
                            epoukazUpdateReq.IdRequest = epoukazRequestItem.IdRequest;
                            epoukazUpdateReq.StatusCode = "EXT_ERROR_SIGN";
                            // The result of this error upload is not checked.
                            await _mainForm.NetFunc.UpdateRequest(epoukazProcInfo, epoukazUpdateReq);
                        }
                    }
                    else
                    {
                        _mainForm.IoFunc.WriteLogFile("ReadData", "0");
                        _mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Error("ReadData failed.");
                        bSuccess = false;

                        // Post Electronic Prescription ERROR item to Internet
                        epoukazUpdateReq.IdRequest = epoukazProcInfo.Id;
                        epoukazUpdateReq.StatusCode = "EXT_ERROR_READ";
                        await _mainForm.NetFunc.UpdateRequest(epoukazProcInfo, epoukazUpdateReq);
                    }

                    _mainForm.Dlg.SetComplete(bSuccess);
                    // Returns true even when bSuccess is false; callers must read the dialog state
                    // for the real outcome.
                    return true;
                }
                else
                {
                    _mainForm.IoFunc.WriteLogFile("Certificate", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("Certificate is null in ProcessEpoukaz.");
                    bSuccess = false;

                    // Post Electronic Prescription ERROR item to Internet
                    await _mainForm.NetFunc.ReadData(epoukazProcInfo, epoukazRequestItem);
                    epoukazUpdateReq.IdRequest = epoukazRequestItem.IdRequest;
                    epoukazUpdateReq.StatusCode = "EXT_ERROR_CERT";
                    await _mainForm.NetFunc.UpdateRequest(epoukazProcInfo, epoukazUpdateReq);

                    _mainForm.Dlg.SetComplete(false);
                    logger.Error("ProcessEpoukaz returning false.");
                    return false;
                }
            }
            catch (Exception)
            {
                // Marks a data-processing error on the form; SetComplete is not called on this
                // path and the exception detail is not logged.
                _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal("Unhandled exception in ProcessEpoukaz.");
                return false;
            }
        }

        /// <summary>
        /// Tests whether a key can really sign by signing a fixed UTF-8 string with SHA-256 and
        /// PKCS#1 padding and discarding the signature. Any exception, including a null key, yields
        /// false, and the message is written to the file log. On success, the key's algorithm names
        /// are logged.
        /// </summary>
        internal bool GetCsprsaProvider(RSA signKey)
        {
            try
            {
                signKey.SignData(Encoding.UTF8.GetBytes("TORTEREX"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var keyInfo = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;

                _mainForm.IoFunc.WriteLogFile("CSP RSA: ", keyInfo);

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
        /// Returns the first key, in list order, that passes the probe and writes it to cspRsa. An
        /// empty list, or one where no key passes, leaves cspRsa unchanged and returns false.
        /// </summary>
        internal bool GetCsprsaProvider(ref List<RSA> cspRsaList, ref RSA cspRsa)
        {
            try
            {
                foreach (RSA t in cspRsaList)
                {
                    if (GetCsprsaProvider(t))
                    {
                        cspRsa = t;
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
        /// Adds the certificate's RSA private key when it has one. A certificate without an RSA
        /// private key returns false and leaves the list unchanged.
        /// </summary>
        private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                var dllRsa = sCertificate.GetRSAPrivateKey();
                if(dllRsa == null)
                {
                    return false;
                }
                cspRsaList.Add(dllRsa);
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Obtains the key the same way as InsertStandardCertificateProvider and adds it to the
        /// same list.
        /// </summary>
        private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                var dllRsa = sCertificate.GetRSAPrivateKey();
                if (dllRsa == null)
                {
                    return false;
                }
                cspRsaList.Add(dllRsa);
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Both inserts run whatever their results. Success depends only on the list being
        /// non-empty afterwards, so with a fresh list it is true if either call added a key.
        /// </summary>
        internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                InsertStandardCertificateProvider(sCertificate, ref cspRsaList);
                InsertSmartReaderProvider(sCertificate, ref cspRsaList);
                var result = cspRsaList.Count > 0;
                if(!result)
                {
                    logger.Error("Csprsa list is empty.");
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        internal bool SignXmlFile(X509Certificate2 sCertificate, string sourceXml, ref string outputXml)
        {
            try
            {
                // Rsapkcs1Sha256SignatureDescription - need for usb certificate
                CryptoConfig.AddAlgorithm(typeof(Rsapkcs1Sha256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");

                var cspRsaList = new List<RSA>();
                RSA cspRsa = null;
                if (InitCsprsaList(sCertificate, ref cspRsaList) == false)
                {
                    logger.Error("InitCsprsaList failed.");
                    return false;
                }

                if (GetCsprsaProvider(ref cspRsaList, ref cspRsa) == false)
                {
                    logger.Error("GetCsprsaProvider failed.");
                    return false;
                }

                var cXmlDoc = new XmlDocument();
                // Whitespace is kept so the digested content matches the document exactly as
                // received. Reformatting after signing would break verification.
                cXmlDoc.PreserveWhitespace = true;
                // Malformed XML throws here and ends in the outer catch, which returns false.
                cXmlDoc.LoadXml(sourceXml);

                var signedXml = new CustomSignedXml(cXmlDoc);
                signedXml.SigningKey = cspRsa;
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

                // Exclusive canonicalization with comments, so XML comments in the document are
                // covered by the signature as well.
                signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";
                var reference = new Reference();
                // An empty Uri references the whole document. The enveloped transform drops the
                // Signature element from the digest, so appending it to the root afterwards does
                // not invalidate the digest.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.Uri = "";
                reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                signedXml.AddReference(reference);

                // KeyInfo - usb certificate
                var keyInfo = new KeyInfo();
                // Embeds the signing certificate plus its subject name, so a verifier can find the
                // public key without a separate lookup.
                var keyInfoClause = new KeyInfoX509Data(sCertificate);
                var keyInfoName = sCertificate.SubjectName.Name;
                keyInfoClause.AddSubjectName(keyInfoName);
                keyInfo.AddClause(keyInfoClause);
                signedXml.KeyInfo = keyInfo;

                try
                {
                    // A failure is logged here and rethrown. The outer catch then logs it again
                    // and writes the message to the file log.
                    signedXml.ComputeSignature("ds");
                }
                catch (Exception ex)
                {
                    logger.Fatal(ex);
                    throw;
                }

                // The signature element belongs to the signing object's document, so it has to be
                // imported before it can be appended as the last child of the root.
                var signatureXml = signedXml.GetXml("ds");
                cXmlDoc.DocumentElement?.AppendChild(cXmlDoc.ImportNode(signatureXml, true));

                outputXml = cXmlDoc.OuterXml;
                var result = !string.IsNullOrEmpty(outputXml);
                if (!result)
                {
                    logger.Error("Signed XML output is empty.");
                }

                return result;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SignXMLFile-EXCEPTION", ex.Message);
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a signature profile for the request owner and sends it through the network
        /// helper, returning that call's result or false on exception.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, EpoukazProcessInfo epoukazProcInfo, Guid idOwner)
        {
            try
            {
                var sSettings = new SignatureSettings
                {
                    IdUser = idOwner,
                    CodeType = "SIGN_STORE"
                };

                // ProfileName is passed by ref, so it must remain a field of SignatureSettings.
                // When no name is found, the localized text comes from built-in resources or from
                // the language file, depending on param.LocalRes.
                if (_mainForm.CertFunc.GetCertificateName(ref cCertificate, ref sSettings.ProfileName) == false)
                {
                    sSettings.ProfileName = MainForm.param.LocalRes ? Resources.ELECTRONIC_PRESCRIPTION : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", MainForm.param.AppLng);
                }

                // The store location, thumbprint and NotAfter date let the saved profile identify
                // this certificate later and know when it expires.
                sSettings.ParamLocation = "CURRENT_USER";
                sSettings.ParamThumbprint = cCertificate.Thumbprint;
                sSettings.ValidUntil = cCertificate.NotAfter;
                sSettings.Position = 1;

                return await _mainForm.NetFunc.SaveSignatureSettings(epoukazProcInfo, sSettings);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }
    }
}
