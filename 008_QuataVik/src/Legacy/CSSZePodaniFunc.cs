/*
 * Runs the signing job for one CSSZ ePodani request and offers helpers that probe RSA keys and
 * build CMS signatures. ProcessCSSZePodani gets a certificate through mainForm.CertFunc and
 * downloads a Base64 payload with mainForm.ReadCsszDataAsync. It signs the payload with Sign,
 * uploads the result with mainForm.UpdateCsszRequestAsync and then stores the certificate as
 * signature settings. Certificate, read and sign failures each post their own status code to the
 * server, and each step writes to the form's log and log file. Apart from the static logger, the
 * class's only state is the MainForm given to the constructor.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using NLog;
using System.Security.Cryptography.Pkcs;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    internal class CSSZePodaniFunc
    {
		// logger
		private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

		// private value's
		private readonly MainForm mainForm;

		// initialize
		// -----------------------------------------------------------------------------------------
		internal CSSZePodaniFunc(MainForm mForm)
		{
			// A null form is rejected here because most methods reach the certificate, log file
			// and server functions through it.
			mainForm = mForm ?? throw new ArgumentNullException(nameof(mForm));
		}

		// public methods
		// -----------------------------------------------------------------------------------------
		internal async Task<bool> ViewCertificateInfo(CSSZePodaniProcessInfo csszepodaniProcInfo)
		{
			try
			{
				// If the conversion to CertProcessInfo or the viewer throws, the exception is
				// logged and the caller gets false instead of the exception.
				var certProcInfo = (CertProcessInfo)csszepodaniProcInfo;
				return await mainForm.CertFunc.ViewCertificateInfo(certProcInfo);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		internal async Task<bool> ProcessCSSZePodani(CSSZePodaniProcessInfo csszepodaniProcInfo)
		{
			try
			{
				// Stays true only if the download, signing and upload all succeed; the result of
				// the later SaveSignatureSettings call does not change it.
				bool bSuccess = true;

				string expireDate = string.Empty;
				string cName = string.Empty;
				string signedXML = string.Empty;
				object[] logValues;
				X509Certificate2 cCertificate = null!;

				var readRequest = new CSSZePodaniReadDataResponse();
				var updateRequest = new UpdateCSSZePodaniRequest();

				mainForm.WriteLogItem(LogFlag.SignInit);

				// GetCerfificate takes both the placeholder certificate and the process info by
				// reference, so the call may replace either one; a null result leads to the
				// EXT_ERROR_CERT branch.
				X509Certificate2 certificate = await mainForm.CertFunc.GetCerfificate(ref cCertificate, ref csszepodaniProcInfo);
				if (certificate is not null)
				{
					var activeCertificate = certificate;
					mainForm.WriteLogItemStatus(LogFlag.Success);

					if (mainForm.CertFunc.GetCertificateName(ref activeCertificate, ref cName))
					{
						logValues = new object[] { cName };
						mainForm.WriteLogItem(LogFlag.SignCertificate, logValues);
					}

					// A false result only adds a notice to the log; signing goes on with the same
					// certificate.
					if (!mainForm.CertFunc.CheckCertificateExpirationDate(ref activeCertificate, ref csszepodaniProcInfo, expireDate))
					{
						logValues = new object[] { expireDate };
						mainForm.WriteLogItem(LogFlag.SignCertificateNotify, logValues);
					}

					mainForm.IoFunc.WriteLogFile("Certificate", activeCertificate.Subject);

					mainForm.WriteLogItem(LogFlag.CSSZePodaniDataDownload);
					// readRequest is filled by this call, and its nempriBase64, idRequest and
					// idOwner later feed the signing, the upload and the settings save.
					if (await mainForm.ReadCsszDataAsync(csszepodaniProcInfo, readRequest))
					{
						// A null payload becomes an empty string, which Sign rejects, so the flow
						// ends in the EXT_ERROR_SIGN branch.
						string sourceBase64 = readRequest.nempriBase64 ?? string.Empty;
						mainForm.IoFunc.WriteLogFile("ReadData", sourceBase64.Length.ToString());
						mainForm.WriteLogItemStatus(LogFlag.Success);

						// These values fill the signature log line and are reused for the upload
						// log line.
						logValues = new object[] { 1, 1 };
						mainForm.WriteLogItem(LogFlag.CSSZePodaniSignature, logValues);
						if (Sign(activeCertificate, sourceBase64, ref signedXML))
						{
							mainForm.IoFunc.WriteLogFile("SignXMLFile", signedXML.Length.ToString());
							mainForm.WriteLogItemStatus(LogFlag.Success);

							// The upload names the request id returned by the read rather than the
							// link's id, and it sends the Base64 CMS signature with the status
							// EXT_SIGNED.
							updateRequest.idRequest = readRequest.idRequest;
							updateRequest.signatureBase64 = signedXML;
							updateRequest.statusCode = "EXT_SIGNED";

							mainForm.WriteLogItem(LogFlag.CSSZePodaniDataUpload, logValues);
							if (await mainForm.UpdateCsszRequestAsync(csszepodaniProcInfo, updateRequest))
							{
								mainForm.IoFunc.WriteLogFile("UpdateRequest", "1");
								mainForm.WriteLogItemStatus(LogFlag.Success);
								// Runs only after a successful upload.
								await SaveSignatureSettings(activeCertificate, csszepodaniProcInfo, readRequest.idOwner);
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

							// No signature is sent here; only the error status is posted, and the
							// result of that call is ignored.
							updateRequest.idRequest = readRequest.idRequest;
							updateRequest.statusCode = "EXT_ERROR_SIGN";
							await mainForm.UpdateCsszRequestAsync(csszepodaniProcInfo, updateRequest);
						}
					}
					else
					{
						mainForm.IoFunc.WriteLogFile("ReadData", "0");
						mainForm.WriteLogItemStatus(LogFlag.Error);
						logger.Error("CSSZ ReadData failed.");
						bSuccess = false;

						// readRequest may hold no id when reading failed, so this status update
						// names the link's request.
						updateRequest.idRequest = csszepodaniProcInfo.Id;
						updateRequest.statusCode = "EXT_ERROR_READ";
						await mainForm.UpdateCsszRequestAsync(csszepodaniProcInfo, updateRequest);
					}

					// The outcome of download, signing and upload goes to the dialog and to the
					// caller.
					mainForm.Dlg.SetComplete(bSuccess);
					return bSuccess;
				}
				else
				{
					mainForm.IoFunc.WriteLogFile("Certificate", "0");
					mainForm.WriteLogItemStatus(LogFlag.Error);
					bSuccess = false;

					// readRequest has not been read yet at this point, so this status update
					// names the link's request.
					updateRequest.idRequest = csszepodaniProcInfo.Id;
					updateRequest.statusCode = "EXT_ERROR_CERT";
					await mainForm.UpdateCsszRequestAsync(csszepodaniProcInfo, updateRequest);

					mainForm.Dlg.SetComplete(false);

					logger.Error("Certificate not found");

					return false;
				}
			}
			catch (Exception ex)
			{
				// An exception from any step above lands here; unlike the other failure paths, it
				// sets the form's return value, posts no status to the server and does not call
				// Dlg.SetComplete.
				mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
				mainForm.WriteLogItemStatus(LogFlag.Error);
				logger.Error("Error processing CSSZePodani");
				logger.Error(ex);

				return false;
			}
		}

		/// <summary>
		/// Probes whether a key can sign by signing a fixed UTF-8 string with SHA-256 and PKCS#1
		/// padding, then discards the signature. On success, the key's signature and key exchange
		/// algorithm names go to the log file. Any exception is logged and gives false.
		/// </summary>
		internal bool GetCSPRSAProvider(RSACryptoServiceProvider signKey)
		{
			try
			{
				signKey.SignData(Encoding.UTF8.GetBytes("TORTEREX"),
					HashAlgorithmName.SHA256,
					RSASignaturePadding.Pkcs1);

				string csp = signKey.SignatureAlgorithm + ", " + signKey.KeyExchangeAlgorithm;
				mainForm.IoFunc.WriteLogFile("CSP RSA: ", csp);

				return true;
			}
			catch (Exception ex)
			{
				mainForm.IoFunc.WriteLogFile("CSP RSA: ", ex.Message);
				logger.Error(ex);

				return false;
			}
		}

		/// <summary>
		/// Picks the first provider, in list order, that passes the trial signing above and returns
		/// it through cspRSA. If the list is empty or every probe fails, cspRSA is left unchanged
		/// and the method returns false.
		/// </summary>
		internal bool GetCSPRSAProvider(ref List<RSACryptoServiceProvider> cspRSAList, ref RSACryptoServiceProvider cspRSA)
		{
			try
			{
				foreach (var csp in cspRSAList)
				{
					if (GetCSPRSAProvider(csp))
					{
						cspRSA = csp;
						return true;
					}
				}

				logger.Error("No suitable CSP RSA provider found.");
				return false;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Adds the certificate's RSA private key to the list when there is one; a certificate
		/// without an RSA private key gives false and leaves the list as it was.
		/// </summary>
		private bool InsertStandardCertificateProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
		{
			try
			{
				RSA? rsaProv = sCertificate.GetRSAPrivateKey();
				if (rsaProv == null)
				{
					return false;
				}

				cspRsaList!.Add(rsaProv);
				return true;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Takes the same steps as the method above: the certificate's RSA private key is added
		/// when present, and false is returned otherwise.
		/// </summary>
		private bool InsertSmartReaderProvider(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
		{
			try
			{
				RSA? rsaProv = sCertificate.GetRSAPrivateKey();
				if (rsaProv == null)
				{
					return false;
				}

				cspRsaList!.Add(rsaProv);
				return true;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Both insert methods run on the same certificate and their results are ignored. The
		/// return value only checks that the list is not empty, so items already in the list before
		/// the call also count.
		/// </summary>
		internal bool InitCsprsaList(X509Certificate2 sCertificate, ref List<RSA> cspRsaList)
		{
			try
			{
				InsertStandardCertificateProvider(sCertificate, ref cspRsaList);
				InsertSmartReaderProvider(sCertificate, ref cspRsaList);

				return cspRsaList.Count > 0;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Builds a detached CMS signature: passing true as the second SignedCms argument keeps the
		/// content out of the encoded output. The returned bytes therefore hold the signature
		/// structure without the payload, and a verifier must supply the original bytes.
		/// </summary>
		public static byte[] Sign(byte[] content, X509Certificate2 signer)
		{
			var contentInfo = new ContentInfo(content);
			var signedCms = new SignedCms(contentInfo, true);
			var cmsSigner = new CmsSigner(signer)
			{
				DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1")
			};

			// False is the silent flag, so the platform may show a prompt, such as a PIN dialog,
			// when the private key needs one.
			signedCms.ComputeSignature(cmsSigner, false);
			return signedCms.Encode();
		}

		/// <summary>
		/// Decodes the Base64 payload, signs the raw bytes as opaque content and returns the
		/// signature Base64-encoded through outputXML. Invalid Base64 or a signing failure is
		/// caught and logged, returns false and leaves outputXML unchanged.
		/// </summary>
		internal bool Sign(X509Certificate2 sCertificate, string sourceXML, ref string outputXML)
		{
			try
			{
				if (string.IsNullOrEmpty(sourceXML))
				{
					logger.Error("CSSZ signature payload is empty.");
					return false;
				}

				var signedBytes = Sign(Convert.FromBase64String(sourceXML), sCertificate);
				outputXML = Convert.ToBase64String(signedBytes);

				return !string.IsNullOrEmpty(outputXML);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Stores the certificate as a signature profile for the request owner, with its
		/// thumbprint, its NotAfter date as ValidUntil and the CURRENT_USER location. Exceptions
		/// are logged and give false.
		/// </summary>
		internal async Task<bool> SaveSignatureSettings(X509Certificate2 cCertificate, CSSZePodaniProcessInfo csszepodaniProcInfo, Guid idOwner)
		{
			try
			{
				var sSettings = new SignatureSettings
				{
					IdUser = idOwner,
					CodeType = "SIGN_STORE"
				};

				// ProfileName is passed by reference, so a successful name lookup writes it
				// directly; otherwise the fallback label comes from the built-in resources or the
				// current language file, depending on UseLocalResources.
				if (!mainForm.CertFunc.GetCertificateName(ref cCertificate, ref sSettings.ProfileName))
				{
					sSettings.ProfileName = mainForm.UseLocalResources
						? Properties.Resources.ELECTRONIC_PRESCRIPTION
						: mainForm.ExFunc.GetXmlLocalizedString(mainForm.GetLanguageFile(), "ELECTRONIC_PRESCRIPTION", mainForm.CurrentLanguage);
				}

				sSettings.ParamLocation = "CURRENT_USER";
				sSettings.ParamThumbprint = cCertificate.Thumbprint;
				sSettings.ValidUntil = cCertificate.NotAfter;
				sSettings.Position = 1;

				return await mainForm.SaveCsszSignatureSettingsAsync(csszepodaniProcInfo, sSettings);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return false;
			}
		}
	}
}
