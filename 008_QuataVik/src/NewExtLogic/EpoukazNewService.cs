/*
 * Runs one electronic-prescription signing job end to end. It parses the request and user ids from
 * the call arguments, posts the request id with the configured device id to APICore, decodes the
 * returned Base64 JSON command, asks the runtime host for a certificate, signs the first element
 * of the SOAP Body with an enveloped XML-DSig signature, and posts the signed envelope to the
 * command's completion URL. While the job runs it is registered with the active-request
 * coordinator, with a callback that aborts through that same URL, and it is cleared in a finally
 * block. Certificate-selection and signing failures are sent back as aborts with a reason code.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using QuataVik.Legacy;
using QuataVik.Legacy.Sign;
using QuataVik.Models;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Runtime;
using CertificateSelectionOutcome = QuataVik.Services.Runtime.CertificateSelectionOutcome;

namespace QuataVik.NewExtLogic
{
	internal class EpoukazNewService
	{
		/// <summary>
		/// Vytvoří „abort command“ pro propojku z výsledku výběru certifikátu
		/// (tj. kde máme Outcome != Selected).
		/// </summary>
		private static PropojkaAbortCommand CreateCertificateSelectionAbortCommand(
			CertificateSelectionResult certificateSelectionResult)
		{
			// Only the two preferred-certificate outcomes get their own reason codes.
			// Cancellation, any other outcome, and a Selected outcome with a null certificate all
			// fall through to the generic EXT_ERROR_CERT code.
			return certificateSelectionResult.Outcome switch
			{
				CertificateSelectionOutcome.PreferredNotFound => new PropojkaAbortCommand(
					"EXT_ERROR_CERT_PREFERRED_NOT_FOUND",
					"Saved certificate was not found on this computer."
				),
				CertificateSelectionOutcome.PreferredExpired => new PropojkaAbortCommand(
					"EXT_ERROR_CERT_PREFERRED_EXPIRED",
					"Saved certificate has expired."
				),
				_ => new PropojkaAbortCommand(
					"EXT_ERROR_CERT",
					"Certificate selection cancelled or failed."
				)
			};
		}

		/// <summary>
		/// Body of the fetch call, which hands APICore this machine's device id together with the
		/// request id.
		/// </summary>
		public record GetPropojkaRequestAndSetDeviceIdDto(Guid IdPropojkaRequest, Guid? IdDevice);

		/// <summary>
		/// Response of the fetch call. CommandDataBase64 holds UTF-8 JSON that
		/// TryDeserializeCommandData turns into a PropojkaRequestEpoukazDataDto.
		/// </summary>
		public class PropojkaRequest
		{
			[JsonProperty("idPropojkaRequest")]
			public Guid IdPropojkaRequest { get; set; }

			[JsonProperty("pollingResponseDataType")]
			public string? PollingResponseDataType { get; set; }

			[JsonProperty("commandDataBase64")] public string CommandDataBase64 { get; set; } = string.Empty;
		}

		/// <summary>
		/// Decoded command. The thumbprint is passed as the preferred certificate to the selection
		/// UI, XmlEnvelopeToSign is what gets signed, Endpoint is echoed back as EpToCall, and
		/// CompleteRequestEp is the URL used for both completion and aborts.
		/// </summary>
		public class PropojkaRequestEpoukazDataDto
		{
			public string? CertificateThumbprint { get; set; }
			public string XmlEnvelopeToSign { get; set; } = string.Empty;

			public string Endpoint { get; set; } = string.Empty;

			public string CompleteRequestEp { get; set; } = string.Empty;
		}

		/// <summary>
		/// Completion payload. On success it carries the envelope, the endpoint and optional
		/// settings, and the three abort fields are null. On abort, FinalOutcome is "Aborted" with
		/// a reason code and message, and the other optional fields are null.
		/// </summary>
		public record CompletePropojkaRequestEpoukazDto(
			Guid IdPropojkaRequest,
			string? SignedEnvelopeBase64,
			string EpToCall,
			SignatureSettingsDto? SignatureSettings,
			string? FinalOutcome,
			string? AbortReasonCode,
			string? AbortMessage);

		static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
		private const string AbortedFinalOutcome = "Aborted";
		private readonly ILegacyEpoukazRuntimeHost _runtimeHost;
		private readonly IAppConfig _appConfig;
		private readonly IApiCoreHelper _apiCoreHelper;
		private readonly IActivePropojkaRequestCoordinator _activePropojkaRequestCoordinator;

		public EpoukazNewService(
			ILegacyEpoukazRuntimeHost runtimeHost,
			IAppConfig appConfig,
			IApiCoreHelper apiCoreHelper,
			IActivePropojkaRequestCoordinator activePropojkaRequestCoordinator)
		{
			_runtimeHost = runtimeHost;
			_appConfig = appConfig;
			_apiCoreHelper = apiCoreHelper;
			_activePropojkaRequestCoordinator = activePropojkaRequestCoordinator;
		}

		/// <summary>
		/// Returns true only when APICore's completion call returns true. Every exception is caught
		/// and turned into false, so callers never see a throw from here.
		/// </summary>
		public async Task<bool> ProcessEpoukazAsync(ApiCoreArgs args)
		{
			// Set only after registration with the coordinator, so the finally block never clears
			// a request that was not registered.
			Guid? activeRequestId = null;
			try
			{
				logger.Debug("ProcessEpoukazAsync started. requestId={RequestId} userId={UserId} url={Url}",
					args.Id, args.IdUser, args.Url);

				// Start progress tracking
				_runtimeHost.WriteLogItem(LogFlag.SignInit);

				// --- 1) Fetch PropojkaRequest from APICore ---
				if (!TryParseApiCoreIds(args, out var requestId, out var userId))
				{
					// No abort is sent here or on a failed fetch or decode, because the completion
					// URL only comes from the command data.
					_runtimeHost.WriteLogItemStatus(LogFlag.Error);
					return false;
				}

				_runtimeHost.WriteLogItem(LogFlag.PrescriptionDataDownload);
				logger.Debug("Fetching PropojkaRequest from APICore.");

				var req = await FetchRequestAsync(requestId);
				if (req == null)
				{
					logger.Fatal("Failed to fetch PropojkaRequest. requestId={RequestId}", requestId);
					_runtimeHost.WriteLogItemStatus(LogFlag.Error);
					return false;
				}

				logger.Info("PropojkaRequest fetched successfully. id={RequestId}", req.IdPropojkaRequest);
				_runtimeHost.WriteLogItemStatus(LogFlag.Success);

				if (!TryDeserializeCommandData(req.CommandDataBase64, out var commandData))
				{
					logger.Fatal("Failed to deserialize CommandData.");
					return false;
				}

				// Query string and fragment are stripped once and reused for every log line about
				// the completion URL.
				var safeCompleteUrl = SanitizeUrlForLog(commandData.CompleteRequestEp);
				logger.Debug(
					"Command data parsed. endpoint={Endpoint} completeUrl={CompleteUrl} thumbprint={Thumbprint}",
					commandData.Endpoint,
					safeCompleteUrl,
					commandData.CertificateThumbprint
				);

				activeRequestId = req.IdPropojkaRequest;
				// Registration lets the coordinator abort this request from outside, for example
				// while the certificate dialog is open. The lambda captures the decoded command,
				// so an external abort uses the same completion URL.
				_activePropojkaRequestCoordinator.Register(new ActivePropojkaRequest(
					req.IdPropojkaRequest,
					(abortCommand, cancellationToken) =>
						AbortRequestAsync(commandData.CompleteRequestEp, req.IdPropojkaRequest, abortCommand, cancellationToken)
				));

				// --- 2) Tell UI to select certificate ---
				var epoukazProcessInfo = CreateEpoukazProcessInfo(args, requestId, commandData.CertificateThumbprint);

				// No certificate is passed in. The preferred thumbprint travels inside the process
				// info and the host decides what to show.
				var certificateSelectionResult = await _runtimeHost.SelectCertificateAsync(
					certificate: null,
					processInfo: epoukazProcessInfo);

				if (certificateSelectionResult.Outcome != CertificateSelectionOutcome.Selected || certificateSelectionResult.Certificate == null)
				{
					_runtimeHost.WriteLogItemStatus(LogFlag.Error);
					var abortCommand = CreateCertificateSelectionAbortCommand(certificateSelectionResult);

					logger.Warn("Certificate selection failed. outcome={Outcome} reasonCode={ReasonCode}",
						certificateSelectionResult.Outcome, abortCommand.AbortReasonCode);

					// The abort call's own result is ignored; the method reports false either way.
					await AbortRequestAsync(commandData.CompleteRequestEp, requestId, abortCommand);

					_runtimeHost.SetComplete(false);
					return false;
				}

				var certWithPrivateKey = certificateSelectionResult.Certificate;

				logger.Info("Certificate selected. subject={Subject} thumbprint={Thumbprint}",
					certWithPrivateKey.Subject, certWithPrivateKey.Thumbprint);

				_runtimeHost.WriteLogItemStatus(LogFlag.Success);
				if (_runtimeHost.TryGetCertificateName(certWithPrivateKey, out var certificateName))
				{
					_runtimeHost.WriteLogItem(LogFlag.SignCertificate, certificateName);
				}

				_runtimeHost.WriteLogItem(LogFlag.PrescriptionSignature, 1, 1);

				logger.Debug("Signing XML envelope...");
				string signedEnvelope;
				// Signing errors are caught here rather than by the outer catch so they can be
				// reported to APICore as an EXT_ERROR_SIGN abort. The outer catch sends nothing.
				try
				{
					signedEnvelope = SignEpoSoapBodyPayload(commandData.XmlEnvelopeToSign, certWithPrivateKey);
					logger.Info("XML envelope signed successfully.");
				}
				catch (Exception signEx)
				{
					logger.Error(signEx, "Failed to sign XML envelope.");
					_runtimeHost.WriteLogItemStatus(LogFlag.Error);
					await AbortRequestAsync(
						commandData.CompleteRequestEp,
						requestId,
						new PropojkaAbortCommand(
							"EXT_ERROR_SIGN",
							"Failed to sign XML envelope."
						)
					);
					return false;
				}

				_runtimeHost.WriteLogItemStatus(LogFlag.Success);

				_runtimeHost.WriteLogItem(LogFlag.PrescriptionDataUpload);
				logger.Debug("Completing request to APICore. completeUrl={CompleteUrl}", safeCompleteUrl);

				// --- 5) Complete request back to APICore ---
				SignatureSettings? signSettings = certificateSelectionResult.RememberSelection
					? CreateSignatureSettings(userId, certWithPrivateKey)
					: null;

				// signSettings is non-null only when the user ticked remember-selection. The
				// settings then ride along with the completion call instead of being saved
				// locally.
				var success = await CompleteRequestAsync(
					commandData.CompleteRequestEp,
					requestId,
					signedEnvelope,
					commandData.Endpoint,
					signSettings
				);

				if (success)
				{
					logger.Info("Request completed successfully in APICore.");
					_runtimeHost.WriteLogItemStatus(LogFlag.Success);

					if (signSettings != null)
					{
						logger.Debug("SignatureSettings persisted via APICore Complete; legacy SaveSettings skipped.");
					}
					else
					{
						logger.Info("SignatureSettings not sent by user choice (remember selection disabled).");
					}
				}
				else
				{
					logger.Fatal("APICore returned failure status for request completion.");
					_runtimeHost.WriteLogItemStatus(LogFlag.Error);
				}

				// Called with the completion result, so the host sees false when APICore rejects
				// or the call fails.
				_runtimeHost.SetComplete(success);
				return success;
			}
			catch (Exception ex)
			{
				// Reached only by unexpected exceptions. No abort is sent and SetComplete is not
				// called on this path.
				logger.Fatal(ex, "Error in ProcessEpoukazAsync");
				return false;
			}
			finally
			{
				if (activeRequestId.HasValue)
				{
					_activePropojkaRequestCoordinator.Clear(activeRequestId.Value);
				}
			}
		}

		/// <summary>
		/// The request id is checked first. If it fails, the user id is not parsed and stays
		/// Guid.Empty.
		/// </summary>
		private bool TryParseApiCoreIds(ApiCoreArgs args, out Guid requestId, out Guid userId)
		{
			requestId = Guid.Empty;
			userId = Guid.Empty;

			if (!Guid.TryParse(args.Id, out requestId))
			{
				logger.Error("Invalid request id format. requestId={RequestId}", args.Id);
				return false;
			}

			if (!Guid.TryParse(args.IdUser, out userId))
			{
				logger.Error("Invalid user id format. userId={UserId}", args.IdUser);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Store type, location and profile are fixed values. The caller's bearer token is
		/// forwarded so the host can act on the user's behalf.
		/// </summary>
		private static EpoukazProcessInfo CreateEpoukazProcessInfo(
			ApiCoreArgs args,
			Guid requestId,
			string? certificateThumbprint)
		{
			return new EpoukazProcessInfo
			{
				Type = "SIGN_STORE",
				Location = "CURRENT_USER",
				ProfileName = "sign",
				Status = EpoukazProfileType.Sign,
				AuthToken = args.Auth.Bt,
				AuthTokenType = "bearer",
				Id = requestId,
				ThumbPrint = certificateThumbprint
			};
		}

		/// <summary>
		/// ValidUntil is the certificate's NotAfter. If resolving the profile name throws, the
		/// error is logged and the settings are still returned without a ProfileName.
		/// </summary>
		private SignatureSettings CreateSignatureSettings(
			Guid userId,
			X509Certificate2 certificate)
		{
			var settings = new SignatureSettings
			{
				IdUser = userId,
				CodeType = "SIGN_STORE",
				ParamLocation = "CURRENT_USER",
				ParamThumbprint = certificate.Thumbprint,
				ValidUntil = certificate.NotAfter,
				Position = 1
			};

			try
			{
				settings.ProfileName = _runtimeHost.ResolveElectronicPrescriptionProfileName(certificate);
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Failed to prepare signature profile settings.");
			}

			return settings;
		}

		/// <summary>
		/// A null or malformed Base64 string, or invalid JSON, throws and ends in false. JSON that
		/// deserializes to null (the literal null) also yields false.
		/// </summary>
		private bool TryDeserializeCommandData(
			string? commandDataBase64,
			out PropojkaRequestEpoukazDataDto? commandData)
		{
			commandData = null;

			try
			{
				var commandDataJson = Encoding.UTF8.GetString(Convert.FromBase64String(commandDataBase64));
				commandData = JsonConvert.DeserializeObject<PropojkaRequestEpoukazDataDto>(commandDataJson);
				return commandData != null;
			}
			catch (Exception ex)
			{
				logger.Fatal(ex, "Invalid command data payload.");
				return false;
			}
		}


		/// <summary>
		/// Device:Id must parse as a Guid. Otherwise null is returned without calling APICore.
		/// </summary>
		private async Task<PropojkaRequest?> FetchRequestAsync(Guid requestId)
		{
			try
			{
				var deviceIdRaw = _appConfig.Get<string>("Device:Id");
				if (!Guid.TryParse(deviceIdRaw, out var deviceId))
				{
					logger.Error("Invalid Device:Id in configuration. Value={DeviceIdRaw}", deviceIdRaw);
					return null;
				}

				logger.Debug("Fetching PropojkaRequest from APICore. requestId={RequestId} deviceId={DeviceId}",
					requestId, deviceId);

				var payload = new GetPropojkaRequestAndSetDeviceIdDto(requestId, deviceId);

				// Any exception from the HTTP helper is caught below and turned into null, which
				// the caller treats as a fetch failure.
				return await _apiCoreHelper.CallJsonAsync<PropojkaRequest>(
					HttpMethod.Post,
					"propojka/GetPropojkaRequestAndSetDeviceId",
					payload
				);
			}
			catch (Exception ex)
			{
				logger.Fatal(ex, "Error fetching PropojkaRequest");
				return null;
			}
		}

		/// <summary>
		/// Closes the request out with the abort's reason code and no envelope, endpoint or settings.
		/// </summary>
		private Task<bool> AbortRequestAsync(string completeUrl, Guid idRequest, PropojkaAbortCommand abortCommand,
			CancellationToken cancellationToken = default) =>
			CompleteRequestAsync(completeUrl, idRequest, signedEnvelope: null, endpoint: null, signatureSettings: null,
				abortCommand: abortCommand, cancellationToken: cancellationToken);

		/// <summary>
		/// Shared by the success path and every abort path; the abort command decides which fields
		/// are filled. Exceptions become false, so aborts triggered by other failures never throw.
		/// </summary>
		private async Task<bool> CompleteRequestAsync(
			string completeUrl,
			Guid idRequest,
			string? signedEnvelope,
			string? endpoint,
			SignatureSettings? signatureSettings,
			PropojkaAbortCommand? abortCommand = null,
			CancellationToken cancellationToken = default)
		{
			var safeCompleteUrl = SanitizeUrlForLog(completeUrl);
			try
			{
				logger.Debug("CompleteRequestAsync. id={RequestId} endpoint={Endpoint} completeUrl={CompleteUrl} hasAbortCommand={HasAbortCommand}",
					idRequest, endpoint, safeCompleteUrl, abortCommand != null);

				// A null or whitespace envelope is sent as null. Otherwise the XML text is UTF-8
				// encoded and then Base64 encoded.
				var signedEnvelopeBase64 = string.IsNullOrWhiteSpace(signedEnvelope)
					? null
					: Convert.ToBase64String(Encoding.UTF8.GetBytes(signedEnvelope));

				// Copies every field of the settings model into the transport DTO; null settings
				// stay null.
				SignatureSettingsDto? signatureSettingsDto = signatureSettings == null
					? null
					: new SignatureSettingsDto
					{
						CodeType = signatureSettings.CodeType,
						IdUser = signatureSettings.IdUser,
						ParamLocation = signatureSettings.ParamLocation,
						ParamThumbprint = signatureSettings.ParamThumbprint,
						Position = signatureSettings.Position,
						ProfileName = signatureSettings.ProfileName,
						ValidUntil = signatureSettings.ValidUntil,
						ParamDescription = signatureSettings.ParamDescription,
						ParamImage = signatureSettings.ParamImage,
						SignType = signatureSettings.SignType
					};

				// FinalOutcome is set to "Aborted" only when an abort command is present; a normal
				// completion leaves it null.
				var payload = new CompletePropojkaRequestEpoukazDto(
					idRequest,
					signedEnvelopeBase64,
					endpoint,
					signatureSettingsDto,
					abortCommand == null ? null : AbortedFinalOutcome,
					abortCommand?.AbortReasonCode,
					abortCommand?.Message);
				logger.Debug(
					"CompleteRequestAsync calling APICore. id={RequestId} endpoint={Endpoint} completeUrl={CompleteUrl} hasSignedEnvelope={HasSignedEnvelope} signedEnvelopeLength={SignedEnvelopeLength} hasSignatureSettings={HasSignatureSettings}",
					idRequest,
					endpoint,
					safeCompleteUrl,
					!string.IsNullOrWhiteSpace(signedEnvelopeBase64),
					signedEnvelopeBase64?.Length ?? 0,
					signatureSettingsDto != null);

				// Odeslání výsledku zpět do APICore
				var success = await _apiCoreHelper.CallJsonAsync<bool>(
					HttpMethod.Post,
					completeUrl,
					payload,
					cancellationToken: cancellationToken
				);
				logger.Info(
					"CompleteRequestAsync result: {Result}. id={RequestId} endpoint={Endpoint} completeUrl={CompleteUrl}",
					success, idRequest, endpoint, safeCompleteUrl);
				return success;
			}
			catch (Exception ex)
			{
				logger.Fatal(ex, "Error completing PropojkaRequest. id={RequestId} endpoint={Endpoint} completeUrl={CompleteUrl} hasAbortCommand={HasAbortCommand} abortReasonCode={AbortReasonCode}",
					idRequest, endpoint, safeCompleteUrl, abortCommand != null, abortCommand?.AbortReasonCode);
				return false;
			}
		}

		/// <summary>
		/// Keeps only the part before the first '?' or '#', e.g. "api/complete?x=1#f" becomes
		/// "api/complete". Null or whitespace input gives an empty string.
		/// </summary>
		private static string SanitizeUrlForLog(string? url)
		{
			if (string.IsNullOrWhiteSpace(url))
				return string.Empty;

			var queryIndex = url.IndexOfAny(['?', '#']);
			return queryIndex >= 0 ? url[..queryIndex] : url;
		}

		/// <summary>
		/// Signs only the first element inside the SOAP Body and embeds the signature inside that
		/// element. The Envelope, Header and any other Body children are returned unchanged. Throws
		/// when the Body, the payload or an RSA private key is missing.
		/// </summary>
		public static string SignEpoSoapBodyPayload(string soapXml, X509Certificate2 certWithPrivateKey)
		{
			logger.Debug("SignEpoSoapBodyPayload started.");

			// 0) Register RSA-SHA256
			CryptoConfig.AddAlgorithm(
				typeof(Rsapkcs1Sha256SignatureDescription),
				"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"
			);

			// 1) Load SOAP
			var soapDoc = new XmlDocument { PreserveWhitespace = true };
			// Whitespace is preserved so the payload is copied and serialized byte-for-byte as
			// received.
			soapDoc.LoadXml(soapXml);

			var nsmgrSoap = new XmlNamespaceManager(soapDoc.NameTable);
			nsmgrSoap.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");

			// The Envelope and Body must use the SOAP 1.1 namespace, or this throws.
			var soapBodyEl = soapDoc.SelectSingleNode("/soap:Envelope/soap:Body", nsmgrSoap)
							 ?? throw new InvalidOperationException("SOAP Body not found.");

			// 2) Find payload node in Body (first element child)
			XmlElement? payloadNode = null;
			// Leading whitespace, comment and text nodes are skipped; only the first element
			// counts.
			foreach (XmlNode child in soapBodyEl.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					payloadNode = (XmlElement)child;
					break;
				}
			}

			if (payloadNode == null)
			{
				logger.Fatal("SOAP Body payload element not found.");
				throw new InvalidOperationException("SOAP Body payload element not found.");
			}

			// 3) Build tiny doc: payload element + xmldsig:Signature embedded
			var docToSign = new XmlDocument { PreserveWhitespace = true };

			// The payload is copied into its own document so that the empty reference URI covers
			// just the payload, not the whole SOAP envelope.
			var importedPayload = (XmlElement)docToSign.ImportNode(payloadNode, true);
			docToSign.AppendChild(importedPayload);

			// Ensure namespaces are on payload root
			EnsureXmlns(importedPayload, "cuep", "http://www.sukl.cz/erp/cuep");
			// Explicit declarations are put on the payload root, overwriting a differing value, so
			// the two prefixes are declared on the element itself and not only on its SOAP
			// ancestors.
			EnsureXmlns(importedPayload, "com", "http://www.sukl.cz/erp/common");

			// An old signature is dropped first so the new digest does not cover it and the result
			// holds a single Signature.
			RemoveExistingSignature(docToSign);

			// 4) RSA key
			var rsa = certWithPrivateKey.GetRSAPrivateKey()
							?? throw new InvalidOperationException("Certificate has no RSA private key.");

			// 5) Sign
			var signedXml = new SignedXml(docToSign) { SigningKey = rsa };

			var signedInfo = signedXml.SignedInfo
							 ?? throw new InvalidOperationException("SignedInfo is not available.");

			// Exclusive canonicalization with comments, so comments inside the payload are part of
			// what is signed.
			signedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NWithCommentsTransformUrl;
			signedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

			// The empty URI references the whole small document. The enveloped-signature transform
			// leaves out the Signature element that is appended to that document afterwards.
			var reference = new Reference { Uri = "" };
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			reference.DigestMethod = SignedXml.XmlDsigSHA256Url;
			signedXml.AddReference(reference);

			var keyInfo = new KeyInfo();
			var keyInfoX509Data = new KeyInfoX509Data(certWithPrivateKey);
			// The subject name is added next to the certificate only when it is non-empty.
			if (!string.IsNullOrWhiteSpace(certWithPrivateKey.SubjectName?.Name))
			{
				keyInfoX509Data.AddSubjectName(certWithPrivateKey.SubjectName.Name);
			}

			keyInfo.AddClause(keyInfoX509Data);
			signedXml.KeyInfo = keyInfo;

			logger.Debug("Computing signature...");
			signedXml.ComputeSignature();

			var sigEl = signedXml.GetXml();
			// The signature becomes the last child of the payload root, which is where the
			// enveloped transform expects it.
			docToSign.DocumentElement!.AppendChild(docToSign.ImportNode(sigEl, true));

			// 6) Replace payload INSIDE SOAP
			var signedPayloadInSoapDoc = (XmlElement)soapDoc.ImportNode(docToSign.DocumentElement!, true);
			// The signed copy takes the original payload's place in the Body. The whole envelope
			// is then serialized and returned.
			soapBodyEl.ReplaceChild(signedPayloadInSoapDoc, payloadNode);

			logger.Debug("SignEpoSoapBodyPayload finished.");
			return soapDoc.OuterXml;
		}

		/// <summary>
		/// An empty prefix targets the default xmlns attribute. The attribute is written only when
		/// its current value differs.
		/// </summary>
		private static void EnsureXmlns(XmlElement el, string prefix, string ns)
		{
			var attrName = (prefix == "") ? "xmlns" : $"xmlns:{prefix}";
			if (el.GetAttribute(attrName) != ns)
				el.SetAttribute(attrName, ns);
		}

		/// <summary>
		/// Removes at most one Signature in the XML-DSig namespace, and only when it is a direct
		/// child of the root element; deeper signatures are left in place.
		/// </summary>
		private static void RemoveExistingSignature(XmlDocument doc)
		{
			const string dsigNs = "http://www.w3.org/2000/09/xmldsig#";
			var existing = doc.SelectSingleNode(
				$"/*[1]/*[local-name()='Signature' and namespace-uri()='{dsigNs}']");
			if (existing != null)
				existing.ParentNode?.RemoveChild(existing);
		}
	}
}
