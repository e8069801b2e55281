using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik.Legacy;
using QuataVik.Models;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;
using QuataVik.Services.Logging;

namespace QuataVik.NewExtLogic;

/// <summary>
/// Signs a pending electronic prescription request end to end: fetch, decode, pick a certificate,
/// sign the XML, report the result. Every exit path calls SetComplete exactly once, and every
/// failure after the request id parses also reports an abort to the backend.
/// </summary>
internal class EreceptNewService
{
    private const string AbortedFinalOutcome = "Aborted";
    private const string FallbackCompleteRequestEndpoint = "torterex/gov/Erecept/PropojkaRequest/Complete";
    private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    private readonly ILegacyPrescriptionRuntimeHost _runtimeHost;
    private readonly IAppConfig _appConfig;
    private readonly IApiCoreHelper _apiCoreHelper;

    public EreceptNewService(
        ILegacyPrescriptionRuntimeHost runtimeHost,
        IAppConfig appConfig,
        IApiCoreHelper apiCoreHelper)
    {
        _runtimeHost = runtimeHost;
        _appConfig = appConfig;
        _apiCoreHelper = apiCoreHelper;
    }

    public async Task<bool> ProcessPrescriptionAsync(ApiCoreArgs args)
    {
        Guid requestId = Guid.Empty;
        Guid userId = Guid.Empty;
        PropojkaRequestPrescriptionDataDto? commandData = null;

        try
        {
            logger.Info("ProcessPrescriptionAsync started. requestId={RequestId} userId={UserId} url={Url}",
                args.Id,
                args.IdUser,
                args.Url);
            _runtimeHost.WriteLogItem(LogFlag.SignInit);

            // An unparsable request id returns without notifying the backend, because there is no
            // id to abort.
            if (!Guid.TryParse(args.Id, out requestId))
            {
                logger.Error("Invalid request id format. requestId={RequestId}", args.Id);
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
                _runtimeHost.SetComplete(false);
                return false;
            }

            if (!Guid.TryParse(args.IdUser, out userId))
            {
                logger.Error("Invalid user id format. userId={UserId}", args.IdUser);
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
                // The command payload has not been read yet, so the abort goes to the fallback
                // Complete endpoint.
                await CompleteWithFailureAsync(requestId, null, "EXT_ERROR_READ", "Invalid user id format.");
                _runtimeHost.SetComplete(false);
                return false;
            }

            _runtimeHost.WriteLogItem(LogFlag.PrescriptionDataDownload);
            var propojkaRequest = await FetchRequestAsync(requestId);
            if (propojkaRequest == null)
            {
                logger.Fatal("Failed to fetch PropojkaRequest. requestId={RequestId}", requestId);
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
                await CompleteWithFailureAsync(requestId, null, "EXT_ERROR_READ", "Failed to fetch PropojkaRequest.");
                _runtimeHost.SetComplete(false);
                return false;
            }

            _runtimeHost.WriteLogItemStatus(LogFlag.Success);
            if (!TryDeserializeCommandData(propojkaRequest.CommandDataBase64, out commandData))
            {
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
                // The strict DTO parse failed, but the raw JSON may still carry CompleteRequestEp.
                // Salvaging it lets the abort reach the endpoint the request named rather than the
                // fallback.
                string? parsedCompleteEp = TryExtractCompleteRequestEndpoint(propojkaRequest.CommandDataBase64, out var parsedEp) ? parsedEp : null;
                await CompleteWithFailureAsync(
                    requestId,
                    parsedCompleteEp,
                    "EXT_ERROR_READ",
                    "Invalid prescription command payload.");
                _runtimeHost.SetComplete(false);
                return false;
            }

            PrescriptionProcessInfo processInfo = CreatePrescriptionProcessInfo(args, requestId, commandData.CertificateThumbprint);
            var selectionResult = await _runtimeHost.SelectCertificateAsync(null, processInfo);
            // A Selected outcome with a null certificate is treated as a failure too, so
            // certificate is non-null from here on.
            if (selectionResult.Outcome != CertificateSelectionOutcome.Selected || selectionResult.Certificate == null)
            {
                var (reasonCode, uiMessage) = MapCertificateSelectionFailure(selectionResult);
                logger.Warn("Certificate selection failed. outcome={Outcome} reasonCode={ReasonCode}", selectionResult.Outcome, reasonCode);
                await CompleteWithFailureAsync(
                    requestId,
                    commandData.CompleteRequestEp,
                    reasonCode,
                    uiMessage);
                _runtimeHost.SetComplete(false);
                return false;
            }

            var certificate = selectionResult.Certificate;

            _runtimeHost.WriteLogItemStatus(LogFlag.Success);
            if (_runtimeHost.TryGetCertificateName(certificate, out var certificateName))
            {
                _runtimeHost.WriteLogItem(LogFlag.SignCertificate, certificateName);
            }
            _runtimeHost.WriteLogItem(LogFlag.PrescriptionSignature, 1, 1);
            string signedXml;
            // Signing failures are caught locally so the abort carries EXT_ERROR_SIGN and the
            // exception text instead of the generic EXT_ERROR_READ from the outer handler.
            try
            {
                signedXml = SignPrescriptionPayload(commandData.XmlEnvelopeToSign, certificate);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to sign prescription XML.");
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
                await CompleteWithFailureAsync(
                    requestId,
                    commandData.CompleteRequestEp,
                    "EXT_ERROR_SIGN",
                    ex.Message);
                _runtimeHost.SetComplete(false);
                return false;
            }

            _runtimeHost.WriteLogItemStatus(LogFlag.Success);
            // Settings are built only when the user asked to remember the certificate. A null
            // value sends no SignatureSettings with the Complete call.
            SignatureSettings? settings = selectionResult.RememberSelection ? CreateSignatureSettings(userId, certificate) : null;

            _runtimeHost.WriteLogItem(LogFlag.PrescriptionDataUpload);
            bool completeResult = await CompleteRequestAsync(
                commandData.CompleteRequestEp,
                requestId,
                signedXml,
                commandData.Endpoint,
                settings);

            if (completeResult)
            {
                _runtimeHost.WriteLogItemStatus(LogFlag.Success);
                if (settings == null)
                {
                    logger.Info("SignatureSettings not sent by user choice (remember selection disabled).");
                }
                else
                {
                    logger.Info("SignatureSettings persisted via APICore Complete; legacy SaveSettings skipped.");
                }
            }
            else
            {
                // A false or failed Complete call is not followed by an abort report; the backend
                // only sees the unsuccessful Complete attempt.
                _runtimeHost.WriteLogItemStatus(LogFlag.Error);
            }

            _runtimeHost.SetComplete(completeResult);
            return completeResult;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex, "Unhandled error in ProcessPrescriptionAsync");
            // requestId stays Guid.Empty until parsing succeeds, so an exception before that point
            // skips the abort report. commandData may still be null here, which makes the abort
            // use the fallback endpoint.
            if (requestId != Guid.Empty)
            {
                await CompleteWithFailureAsync(
                    requestId,
                    commandData?.CompleteRequestEp,
                    "EXT_ERROR_READ",
                    "Unhandled error in ProcessPrescriptionAsync.");
            }
            _runtimeHost.SetComplete(false);
            return false;
        }
    }

    /// <summary>
    /// APICore flow uses Propojka endpoint for request retrieval.
    /// </summary>
    private async Task<PropojkaRequest?> FetchRequestAsync(Guid requestId)
    {
        try
        {
            string? deviceIdRaw = _appConfig.Get<string>("Device:Id");
            if (!Guid.TryParse(deviceIdRaw, out Guid deviceId))
            {
                logger.Error("Invalid Device:Id in configuration. Value={DeviceIdRaw}", deviceIdRaw);
                return null;
            }
            var dto = new EpoukazNewService.GetPropojkaRequestAndSetDeviceIdDto(requestId, deviceId);
            return await _apiCoreHelper.CallJsonAsync<PropojkaRequest>(
                System.Net.Http.HttpMethod.Post,
                "propojka/GetPropojkaRequestAndSetDeviceId",
                dto);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex, "Error fetching PropojkaRequest");
            return null;
        }
    }

    /// <summary>
    /// Returns false for invalid base64, invalid JSON, or a JSON literal null. Properties missing
    /// from the JSON keep their empty-string defaults rather than null.
    /// </summary>
    private bool TryDeserializeCommandData(
        string commandDataBase64,
        out PropojkaRequestPrescriptionDataDto? commandData)
    {
        commandData = null;
        try
        {
            string commandDataJson = Encoding.UTF8.GetString(System.Convert.FromBase64String(commandDataBase64));
            commandData = JsonConvert.DeserializeObject<PropojkaRequestPrescriptionDataDto>(commandDataJson);
            return commandData != null;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex, "Invalid prescription command payload");
            return false;
        }
    }

    /// <summary>
    /// The signed envelope is sent base64-encoded from its UTF-8 bytes. A transport or
    /// deserialization error is logged and reported as false, so callers never see an exception
    /// from here.
    /// </summary>
    private async Task<bool> CompleteRequestAsync(
        string completeUrl,
        Guid requestId,
        string signedEnvelope,
        string endpoint,
        SignatureSettings? signatureSettings)
    {
        try
        {
            string signedEnvelopeBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(signedEnvelope));
            var dto = new CompletePropojkaRequestPrescriptionDto(
                requestId,
                signedEnvelopeBase64,
                endpoint,
                signatureSettings == null ? null : new SignatureSettingsDto(signatureSettings));
            bool completeResult = await _apiCoreHelper.CallJsonAsync<bool>(
                System.Net.Http.HttpMethod.Post,
                completeUrl,
                dto);
            logger.Info("CompleteRequestAsync result={Result}",completeResult);
            return completeResult;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex, "Error completing prescription PropojkaRequest");
            return false;
        }
    }

    /// <summary>
    /// Best-effort abort notification: any failure is only logged, so error paths in the caller
    /// always go on to SetComplete. A null or whitespace endpoint falls back to
    /// FallbackCompleteRequestEndpoint.
    /// </summary>
    private async Task CompleteWithFailureAsync(
        Guid idPropojkaRequest,
        string? completeRequestEp,
        string abortReasonCode,
        string? abortMessage)
    {
        try
        {
            var dto = new CompletePropojkaRequestPrescriptionDto(
                idPropojkaRequest,
                null,
                null,
                null,
                AbortedFinalOutcome,
                abortReasonCode,
                abortMessage);
            await _apiCoreHelper.CallJsonAsync<bool>(
                System.Net.Http.HttpMethod.Post,
                string.IsNullOrWhiteSpace(completeRequestEp) ? FallbackCompleteRequestEndpoint : completeRequestEp,
                dto);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Failed to notify APICore about prescription failure.");
        }
    }

    /// <summary>
    /// Lenient fallback reader used only after the strict parse fails. The property name is matched
    /// case-insensitively, and any exception yields false with an empty result.
    /// </summary>
    private bool TryExtractCompleteRequestEndpoint(string commandDataBase64, out string completeRequestEp)
    {
        completeRequestEp = string.Empty;
        if (string.IsNullOrWhiteSpace(commandDataBase64))
        {
            return false;
        }

        try
        {
            string commandDataJson = Encoding.UTF8.GetString(Convert.FromBase64String(commandDataBase64));
            var json = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(commandDataJson);
            // GetValue with a comparison type finds "completeRequestEp" or any other casing of the
            // name.
            string? parsedEp = json?.GetValue("CompleteRequestEp", StringComparison.OrdinalIgnoreCase)?.Value<string>();
            if (string.IsNullOrWhiteSpace(parsedEp))
            {
                return false;
            }

            completeRequestEp = parsedEp;
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// The backend thumbprint, possibly null, is handed to certificate selection as the preferred
    /// certificate. The other values are fixed for the signing profile.
    /// </summary>
    private static PrescriptionProcessInfo CreatePrescriptionProcessInfo(ApiCoreArgs args, Guid requestId, string? certificateThumbprint)
    {
        return new PrescriptionProcessInfo
        {
            Id = requestId,
            AuthToken = args.Auth.Bt,
            AuthTokenType = "bearer",
            ThumbPrint = certificateThumbprint,
            Type = "SIGN_STORE",
            Location = "CURRENT_USER",
            ProfileName = "sign",
            Status = PrescriptionProfileType.Sign
        };
    }

    private static (string ReasonCode, string UiMessage) MapCertificateSelectionFailure(CertificateSelectionResult selectionResult)
    {
        // Only the two preferred-certificate outcomes get specific codes. Cancellation and every
        // other outcome share EXT_ERROR_CERT.
        return selectionResult.Outcome switch
        {
            CertificateSelectionOutcome.PreferredNotFound =>
                ("EXT_ERROR_CERT_PREFERRED_NOT_FOUND", "Saved certificate was not found on this computer."),
            CertificateSelectionOutcome.PreferredExpired =>
                ("EXT_ERROR_CERT_PREFERRED_EXPIRED", "Saved certificate has expired."),
            _ =>
                ("EXT_ERROR_CERT", "Certificate selection cancelled or failed.")
        };
    }

    private SignatureSettings CreateSignatureSettings(Guid userId, X509Certificate2 certificate)
    {
        // Store type and location match the values sent in CreatePrescriptionProcessInfo, so a
        // remembered selection is looked up the same way next time.
        var settings = new SignatureSettings
        {
            IdUser = userId,
            CodeType = "SIGN_STORE",
            ParamLocation = "CURRENT_USER",
            ParamThumbprint = certificate.Thumbprint,
            ValidUntil = certificate.NotAfter,
            Position = 1
        };

        // A failure to resolve the profile name is logged but not fatal; the settings are still
        // returned and sent without a ProfileName.
        try
        {
            settings.ProfileName = _runtimeHost.ResolveElectronicPrescriptionProfileName(certificate);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Failed to prepare prescription signature profile.");
        }

        return settings;
    }

    /// <summary>
    /// Turns SignXmlFile's false result into an exception so the caller's catch reports
    /// EXT_ERROR_SIGN.
    /// </summary>
    private string SignPrescriptionPayload(string xmlEnvelopeToSign, X509Certificate2 certificate)
    {
        string signedXml = string.Empty;
        if (SignXmlFile(certificate, xmlEnvelopeToSign, ref signedXml))
        {
            return signedXml;
        }

        throw new InvalidOperationException("SignXmlFile failed.");
    }

    #region Signature algorithm

    /// <summary>
    /// Probes the key by signing a fixed test string. A key whose private operation fails, for
    /// example an unavailable token, is rejected before it is used on the document.
    /// </summary>
    internal bool GetCsprsaProvider(RSA signKey)
    {
        try
        {
            signKey.SignData(
                Encoding.UTF8.GetBytes("TORTEREX"),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            string algorithmProviderInfo = $"{signKey.SignatureAlgorithm}, {signKey.KeyExchangeAlgorithm}";
            _runtimeHost.WriteCspInfo(algorithmProviderInfo);
            return true;
        }
        catch (Exception ex)
        {
            _runtimeHost.WriteCspInfo(ex.Message);
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Picks the first key in list order that passes the probe. Order matters: the standard
    /// provider is inserted before the smart-reader one.
    /// </summary>
    internal bool GetCsprsaProvider(ref List<RSA> cspRsaList, ref RSA? cspRsa)
    {
        try
        {
            foreach (var signKey in cspRsaList)
            {
                if (GetCsprsaProvider(signKey))
                {
                    cspRsa = signKey;
                    return true;
                }
            }

            logger.Error("No valid CSP RSA provider found.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    private bool InsertStandardCertificateProvider(X509Certificate2 certificate, ref List<RSA> cspRsaList)
    {
        try
        {
            var signKey = certificate.GetRSAPrivateKey();
            if (signKey == null)
            {
                return false;
            }

            cspRsaList.Add(signKey);
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Currently obtains the key the same way as InsertStandardCertificateProvider, so the list can
    /// hold two keys for one certificate. The second is only tried if the first fails the probe.
    /// </summary>
    private bool InsertSmartReaderProvider(X509Certificate2 certificate, ref List<RSA> cspRsaList)
    {
        try
        {
            var signKey = certificate.GetRSAPrivateKey();
            if (signKey == null)
            {
                return false;
            }

            cspRsaList.Add(signKey);
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// The return values of the two inserts are ignored. Only the final list count decides success.
    /// </summary>
    internal bool InitCsprsaList(X509Certificate2 certificate, ref List<RSA> cspRsaList)
    {
        try
        {
            InsertStandardCertificateProvider(certificate, ref cspRsaList);
            InsertSmartReaderProvider(certificate, ref cspRsaList);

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

    internal bool SignXmlFile(X509Certificate2 certificate, string sourceXml, ref string outputXml)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(sourceXml))
            {
                logger.Fatal("SignXmlFile called with empty XML.");
                return false;
            }

            // Registers the RSA-SHA256 signature description under its XML-DSig URI so SignedXml
            // can resolve the SignatureMethod set below. The registration repeats on each call.
            CryptoConfig.AddAlgorithm(
                typeof(QuataVik.Legacy.Sign.Rsapkcs1Sha256SignatureDescription),
                "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");

            var cspRsaList = new List<RSA>();
            RSA? cspRsa = null;

            if (!InitCsprsaList(certificate, ref cspRsaList))
            {
                logger.Error("InitCsprsaList failed.");
                return false;
            }

            if (!GetCsprsaProvider(ref cspRsaList, ref cspRsa))
            {
                logger.Error("GetCsprsaProvider failed.");
                return false;
            }

            // PreserveWhitespace must stay true. Whitespace is part of the digested content, and
            // dropping it would change the signed bytes compared with what a verifier sees.
            var xmlDocument = new System.Xml.XmlDocument { PreserveWhitespace = true };
            xmlDocument.LoadXml(sourceXml);

            var signedXml = new QuataVik.Legacy.Sign.CustomSignedXml(xmlDocument)
            {
                SigningKey = cspRsa
            };

            var signedInfo = signedXml.SignedInfo;
            if (signedInfo == null)
            {
                logger.Fatal("Signed XML metadata is missing.");
                return false;
            }
            signedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            // The WithComments variant also signs XML comments, so altering a comment invalidates
            // the signature.
            signedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";

            // An empty Uri references the whole document. The enveloped transform excludes the
            // Signature element appended below from its own digest.
            var reference = new Reference { Uri = string.Empty };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();
            var keyInfoX509Data = new KeyInfoX509Data(certificate);
            if (!string.IsNullOrEmpty(certificate.SubjectName.Name))
            {
                keyInfoX509Data.AddSubjectName(certificate.SubjectName.Name);
            }
            keyInfo.AddClause(keyInfoX509Data);
            signedXml.KeyInfo = keyInfo;

            // Signs with the "ds" prefix, and GetXml must use the same prefix. Otherwise the
            // serialized SignedInfo differs from what was canonicalized and the signature will not
            // verify.
            signedXml.ComputeSignature("ds");

            var xmlSignature = signedXml.GetXml("ds");
            if (xmlDocument.DocumentElement == null)
            {
                logger.Fatal("SignXmlFile missing document root element.");
                return false;
            }

            // The signature is appended as the last child of the root, which is where the
            // enveloped transform expects to remove it from when verifying.
            xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(xmlSignature, true));
            outputXml = xmlDocument.OuterXml;

            var stringNotEmpty = !string.IsNullOrEmpty(outputXml);
            if (!stringNotEmpty)
            {
                logger.Fatal("Signed XML output is empty.");
            }
            return stringNotEmpty;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    #endregion

    public class PropojkaRequest
    {
        [JsonProperty("idPropojkaRequest")]
        public Guid IdPropojkaRequest { get; set; }

        [JsonProperty("commandDataBase64")]
        public string CommandDataBase64 { get; set; } = string.Empty;
    }

    /// <summary>
    /// Deserialized from the base64 JSON in CommandDataBase64. Property names are matched without
    /// explicit JsonProperty attributes.
    /// </summary>
    public class PropojkaRequestPrescriptionDataDto
    {
        public string? CertificateThumbprint { get; set; }
        public string XmlEnvelopeToSign { get; set; } = string.Empty;
        public string Endpoint { get; set; } = string.Empty;
        public string CompleteRequestEp { get; set; } = string.Empty;
    }

    /// <summary>
    /// Used both for success, with an envelope, endpoint and optional settings, and for abort, with
    /// FinalOutcome "Aborted", a reason code and a message.
    /// </summary>
    public record CompletePropojkaRequestPrescriptionDto(
        Guid IdPropojkaRequest,
        string? SignedEnvelopeBase64,
        string? EpToCall,
        SignatureSettingsDto? SignatureSettings,
        string? FinalOutcome = null,
        string? AbortReasonCode = null,
        string? AbortMessage = null);
}
