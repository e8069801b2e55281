/*
 * Signs a downloaded XML request with an X509 certificate's RSA private key and reports the result
 * back through the main form. ProcessEpoukaz drives the whole run. It gets the certificate from
 * CertFunc, reads the base64 XML through the form, decodes it, and signs it with SignXmlFile. It
 * then re-encodes the signed document, uploads it with a status code and saves signature settings.
 * When the certificate, read or signing step fails, it uploads an error status code instead. The
 * class keeps no state of its own beyond the form reference given to the constructor and a static
 * logger; every log, dialog and network call goes through that form.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using QuataVik.Properties;
using QuataVik.Legacy.Sign;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    class EpoukazFunc
    {
        private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
      
        private readonly MainForm _mainForm;

        internal EpoukazFunc(MainForm mForm)
        {
            // The null check here lets every later member use _mainForm without checking it again.
            _mainForm = mForm ?? throw new ArgumentNullException("mForm");
        }

        /// <summary>
        /// Hands the work to CertFunc and turns any exception into a logged false, so callers only
        /// ever see a bool.
        /// </summary>
        internal async Task<bool> ViewCertificateInfo(EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                return await _mainForm.CertFunc.ViewCertificateInfo(epoukazProcInfo);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the certificate, read, decode, sign, encode and upload steps all
        /// succeed; the settings save after the upload is awaited but its result does not change
        /// the return value.
        /// </summary>
        internal async Task<bool> ProcessEpoukaz(EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                bool bSuccess = true;
                string expireDate = string.Empty;
                string cName = string.Empty;
                string signedXml = string.Empty;

                string strBase64Xml = string.Empty;
                string dataPlain = string.Empty;

                var epoukazRequestItem = new EpoukazReadDataResponse();
                var epoukazUpdateReq = new UpdateEpoukazRequest();

                _mainForm.WriteLogItem(LogFlag.SignInit);
                // A null result skips the whole block below and leads to the EXT_ERROR_CERT update
                // at the end of the method.
                X509Certificate2 sCertificate = await _mainForm.CertFunc.GetCerfificate(null, epoukazProcInfo);
                if (sCertificate is not null)
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Success);

                    // A failed name lookup only skips this log line; processing goes on.
                    if (_mainForm.CertFunc.GetCertificateName(ref sCertificate, ref cName))
                    {
                        _mainForm.WriteLogItem(LogFlag.SignCertificate, cName);
                    }

                    /* Check certificate expire date */
                    if (!_mainForm.CertFunc.CheckCertificateExpirationDate(ref sCertificate, ref epoukazProcInfo, ref expireDate))
                    {
                        // A failed expiry check only logs a notice with expireDate; the
                        // certificate is still used for signing.
                        _mainForm.WriteLogItem(LogFlag.SignCertificateNotify, expireDate);
                    }

                    _mainForm.IoFunc.WriteLogFile("Certificate", sCertificate.Subject);

                    /* Get epoukaz xml */
                    _mainForm.WriteLogItem(LogFlag.EpoukazDataDownload);
                    // ReadEpoukazDataAsync fills epoukazRequestItem in place; its SourceXml holds
                    // base64 text, and its IdRequest and IdOwner are used further down.
                    if (await _mainForm.ReadEpoukazDataAsync(epoukazProcInfo, epoukazRequestItem))
                    {
                        // A null SourceXml becomes an empty string so that logging its length
                        // cannot throw.
                        string xmlPayload = epoukazRequestItem.SourceXml ?? string.Empty;
                        _mainForm.IoFunc.WriteLogFile("ReadData", xmlPayload.Length.ToString());
                        _mainForm.WriteLogItemStatus(LogFlag.Success);

                        strBase64Xml = xmlPayload;
                        // strBase64Xml serves as the input buffer here, and the decoded text comes
                        // back in dataPlain.
                        if (!_mainForm.ExFunc.DecodeBase64Data(ref strBase64Xml, ref dataPlain))
                        {
                            _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "0");
                            logger.Fatal("DecodeBase64Data failed.");
                            return false;
                        }

                        _mainForm.IoFunc.WriteLogFile("DecodeSourceXML", "1");

                        /* Insert plan source data into epoukazRequestItem */
                        epoukazRequestItem.SourceXml = dataPlain;

                        _mainForm.WriteLogItem(LogFlag.EpoukazSignature, 1, 1);

                        // Signs the decoded plain XML, not the base64 text; on success signedXml
                        // holds the whole document with the signature appended.
                        if (SignXmlFile(sCertificate, dataPlain, ref signedXml))
                        {
                            _mainForm.IoFunc.WriteLogFile("SignXMLFile", signedXml.Length.ToString());
                            _mainForm.WriteLogItemStatus(LogFlag.Success);

                            // The upload carries base64 text just as the download did, so an empty
                            // encoding is treated as a failure.
                            strBase64Xml = _mainForm.ExFunc.Base64Encode(signedXml);
                            if (string.IsNullOrEmpty(strBase64Xml))
                            {
                                _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "0");
                                logger.Fatal("Base64Encode returned empty.");
                                return false;
                            }
                            _mainForm.IoFunc.WriteLogFile("EncodeOutputXML", "1");

                            /* Update epoukaz */
                            epoukazUpdateReq.IdRequest = epoukazRequestItem.IdRequest;
                            // The request id comes from the read response; the signed document
                            // goes out as OutputXml with the status EXT_SIGNED.
                            epoukazUpdateReq.OutputXml = strBase64Xml;
                            epoukazUpdateReq.StatusCode = "EXT_SIGNED";
                            _mainForm.WriteLogItem(LogFlag.EpoukazDataUpload, 1, 1);

                            if (await _mainForm.UpdateEpoukazRequestAsync(epoukazProcInfo, epoukazUpdateReq))
                            {
                                _mainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
                                _mainForm.WriteLogItemStatus(LogFlag.Success);
                                // Settings are saved only after a successful upload, using the
                                // owner id from the read response.
                                await SaveSignatureSettings(sCertificate, epoukazProcInfo, epoukazRequestItem.IdOwner);
                            }
                            else
                            {
                                _mainForm.IoFunc.WriteLogFile("UpdateRequest", "0");
                                _mainForm.WriteLogItemStatus(LogFlag.Error);
                                logger.Fatal("UpdateRequest failed.");
                                bSuccess = false;
                            }
                        }
                        else
                        {
                            _mainForm.IoFunc.WriteLogFile("SignXMLFile", "0");
                            _mainForm.WriteLogItemStatus(LogFlag.Error);
                            logger.Fatal("SignXmlFile failed.");
                            bSuccess = false;
                            // On a signing failure the request is marked EXT_ERROR_SIGN with no
                            // OutputXml; the result of this update is not checked.
                            epoukazUpdateReq.IdRequest = epoukazRequestItem.IdRequest;
                            epoukazUpdateReq.StatusCode = "EXT_ERROR_SIGN";
                            await _mainForm.UpdateEpoukazRequestAsync(epoukazProcInfo, epoukazUpdateReq);
                        }
                    }
                    else
                    {
                        _mainForm.IoFunc.WriteLogFile("ReadData", "0");
                        _mainForm.WriteLogItemStatus(LogFlag.Error);
                        logger.Fatal("ReadData failed.");
                        bSuccess = false;
                        // The read failed, so there is no response id and the id from
                        // epoukazProcInfo is used instead.
                        epoukazUpdateReq.IdRequest = epoukazProcInfo.Id;
                        epoukazUpdateReq.StatusCode = "EXT_ERROR_READ";
                        await _mainForm.UpdateEpoukazRequestAsync(epoukazProcInfo, epoukazUpdateReq);
                    }

                    // The dialog and the caller receive the real outcome through bSuccess.
                    _mainForm.Dlg.SetComplete(bSuccess);
                    return bSuccess;
                }
                // Reached only when no certificate was returned.
                _mainForm.IoFunc.WriteLogFile("Certificate", "0");
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal("Certificate is null in ProcessEpoukaz.");
                bSuccess = false;
                epoukazUpdateReq.IdRequest = epoukazProcInfo.Id;
                epoukazUpdateReq.StatusCode = "EXT_ERROR_CERT";
                await _mainForm.UpdateEpoukazRequestAsync(epoukazProcInfo, epoukazUpdateReq);

                _mainForm.Dlg.SetComplete(false);
                logger.Fatal("ProcessEpoukaz returning false.");
                return false;
            }
            catch (Exception)
            {
                // An exception at any step sets the form's return value to ErrorDataProcess and
                // makes the method return false.
                _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal("Unhandled exception in ProcessEpoukaz.");
                return false;
            }
        }

        /* Get Cryptographic Service Provider */
        internal bool GetCsprsaProvider(RSA signKey)
        {
            try
            {
                // Makes a trial SHA-256 PKCS#1 signature over a fixed byte string and discards it;
                // if the key cannot produce a signature the call throws and the method returns
                // false.
                signKey.SignData(Encoding.UTF8.GetBytes("TORTEREX"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // The algorithm names are only written to the log file for diagnostics.
                string retSignAlgorithm = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;

                _mainForm.IoFunc.WriteLogFile("CSP RSA: ", retSignAlgorithm);
                return true;
            }
            catch (System.Exception exc)
            {
                _mainForm.IoFunc.WriteLogFile("CSP RSA: ", exc.Message);
                logger.Fatal(exc);
                return false;
            }
        }

        /// <summary>
        /// Returns the first key, in list order, that passes the trial signature, handing it back
        /// through cspRsa; if none passes, cspRsa keeps its old value and the result is false.
        /// </summary>
        internal bool GetCsprsaProvider(ref List<RSA> cspRsaList, ref RSA cspRsa)
        {
            try
            {
                foreach (var provider in cspRsaList)
                {
                    if (GetCsprsaProvider(provider))
                    {
                        cspRsa = provider;
                        return true;
                    }
                }

                logger.Fatal("No valid CSP RSA provider found.");
                return false;
            }
            catch
            {
                logger.Fatal("Exception in GetCsprsaProvider list overload.");
                return false;
            }
        }

        /// <summary>
        /// Adds the certificate's RSA private key when it has one; a null key or an exception
        /// returns false and leaves the list unchanged.
        /// </summary>
        private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                RSA providerKey = sCertificate.GetRSAPrivateKey();

                if (providerKey != null)
                {
                    cspRsaList.Add(providerKey);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// Runs the same GetRSAPrivateKey call again and adds its result, so a certificate with an
        /// RSA key adds a second entry to the list.
        /// </summary>
        private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                RSA providerKey = sCertificate.GetRSAPrivateKey();
                if (providerKey != null)
                {
                    cspRsaList.Add(providerKey);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// The two insert results are ignored and success depends only on the list count. For
        /// example, a certificate with an RSA key ends with a count of 2 and returns true, while
        /// one without an RSA key ends with a count of 0 and returns false.
        /// </summary>
        internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
        {
            try
            {
                /* Normal certificate */
                InsertStandardCertificateProvider(sCertificate, ref cspRsaList);

                /* SmartCard - certificate on SmartReader */
                InsertSmartReaderProvider(sCertificate, ref cspRsaList);

                var success = cspRsaList.Count > 0;
                if (!success)
                    logger.Fatal("Csprsa list is empty.");

                return success;
            }
            catch (Exception exc)
            {
                logger.Fatal(exc);
                return false;
            }
        }

        /* Sign Epoukaz file */
        internal bool SignXmlFile(X509Certificate2 sCertificate, string sourceXml, ref string outputXml)
        {
            try
            {
                // Empty input is rejected before any key or XML work starts.
                if (string.IsNullOrEmpty(sourceXml))
                {
                    logger.Fatal("SignXmlFile source XML is null or empty.");
                    return false;
                }

                // Registers the signature description class under the rsa-sha256 URI so SignedXml
                // can resolve the SignatureMethod set below; this is repeated on every call.
                CryptoConfig.AddAlgorithm(typeof(Rsapkcs1Sha256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");

                List<RSA> cspRsaList = new List<RSA>();

                RSA cspRsa = null;
                if (!InitCsprsaList(sCertificate, ref cspRsaList))
                {
                    logger.Fatal("InitCsprsaList failed.");
                    return false;
                }
                if (!GetCsprsaProvider(ref cspRsaList, ref cspRsa))
                {
                    logger.Fatal("GetCsprsaProvider failed.");
                    return false;
                }

                XmlDocument doc = new XmlDocument();
                // Keeping whitespace nodes means the signed content matches the text as loaded;
                // loading without it would change what gets digested.
                doc.PreserveWhitespace = true;
                doc.LoadXml(sourceXml);

                // Create a SignedXml object.
                CustomSignedXml signedXml = new CustomSignedXml(doc);
                // The key chosen by the trial signature is the one that signs the document.
                signedXml.SigningKey = cspRsa;

                var signedInfo = signedXml.SignedInfo;
                if (signedInfo == null)
                {
                    logger.Fatal("Signed XML metadata is missing.");
                    return false;
                }

                signedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                // Exclusive canonicalization with comments, so XML comments are part of the signed
                // content.
                signedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NWithCommentsTransformUrl;

                // Create a reference to be signed.
                Reference reference = new System.Security.Cryptography.Xml.Reference();
                // The enveloped transform leaves the Signature element out of its own digest,
                // which is required because the signature is appended inside the same root
                // element.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());

                // An empty URI makes the reference cover the whole document.
                reference.Uri = "";
                reference.DigestMethod = CustomSignedXml.XmlEncSHA256Url;

                // Add it to the SignedXml.
                signedXml.AddReference(reference);

                // Add keyinfo
                KeyInfo keyInfo = new KeyInfo();
                // KeyInfo carries the certificate, plus its subject name when that name is not
                // empty, inside the signature.
                KeyInfoX509Data x509Data = new KeyInfoX509Data(sCertificate);
                string subjectName = sCertificate.SubjectName.Name;
                if (!String.IsNullOrEmpty(subjectName))
                    x509Data.AddSubjectName(subjectName);

                keyInfo.AddClause(x509Data);
                signedXml.KeyInfo = keyInfo;

                // Compute the signature.
                try
                {
                    // The "ds" prefix is passed here and again to GetXml below; a rethrown
                    // exception reaches the outer catch, which logs it and returns false.
                    signedXml.ComputeSignature("ds");
                }
                catch (System.Exception exc)
                {
                    logger.Fatal(exc);
                    throw;
                }

                // Get the XML representation of the signature and save it to an XmlElement object.
                XmlElement xmlDigitalSignature = signedXml.GetXml("ds");

                // Append the element to the XML document.
                if (doc.DocumentElement == null)
                {
                    logger.Fatal("SignXmlFile document element missing.");
                    return false;
                }
                // ImportNode makes a deep copy owned by doc, so it can be appended as the last
                // child of the root element.
                doc.DocumentElement.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

                // OuterXml serializes the complete document, including the appended signature.
                outputXml = doc.OuterXml;
                var success = !string.IsNullOrEmpty(outputXml);
                if (!success)
                    logger.Fatal("Signed XML output is empty.");
                return success;
            }
            catch (Exception exc)
            {
                _mainForm.IoFunc.WriteLogFile("SignXMLFile-EXCEPTION", exc.Message);
                logger.Fatal(exc);
                return false;
            }
        }

        /// <summary>
        /// Builds a settings record that points to the certificate by store location CURRENT_USER
        /// and thumbprint, with its NotAfter date as ValidUntil and position 1.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, EpoukazProcessInfo epoukazProcInfo, Guid idOwner)
        {
            try
            {
                var signSettings = new SignatureSettings();
                signSettings.IdUser = idOwner;
                signSettings.CodeType = "SIGN_STORE";

                // Get certificate friendly name
                if (!_mainForm.CertFunc.GetCertificateName(ref cCertificate, ref signSettings.ProfileName))
                {
                    // If the certificate name cannot be read, the profile name falls back to a
                    // built-in resource string or a localized string from the current language
                    // file.
                    signSettings.ProfileName = _mainForm.UseLocalResources
                        ? Resources.ELECTRONIC_PRESCRIPTION
                        : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", _mainForm.CurrentLanguage);
                }

                signSettings.ParamLocation = "CURRENT_USER";
                signSettings.ParamThumbprint = cCertificate.Thumbprint;
                signSettings.ValidUntil = cCertificate.NotAfter;
                signSettings.Position = 1;

                // The result of the save is returned as is; exceptions are logged and turned into
                // false.
                return await _mainForm.SaveEpoukazSignatureSettingsAsync(epoukazProcInfo, signSettings);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

    }


}
