/*
 * Wraps a legacy web API behind per-domain operations for signatures, the gallery, prescriptions,
 * Epoukaz, CSSZ e-filing, payment terminals and POS. Each operation builds a request object and
 * passes it, with a domain enum, to a ProcessWebApi overload. That overload casts the enum to an
 * integer and hands it, with an authorize flag, to the shared LegacyApiRequestExecutor, which
 * returns a success flag and a response string. TryEnsureApiSuccess turns a failed call into
 * dialog text and a log entry. Small Try helpers then parse the JSON, Guid or boolean payload and
 * copy fields into objects the caller supplied. The operation methods catch their own exceptions
 * and report failure through a false result, and the MainForm given at construction supplies the
 * current server, the dialog, file logging and response checks to all of them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Mime;
using System.Threading.Tasks;
using QuataVik.Services.Legacy;
using QuataVik.Services.Legacy.Abstractions;
using QuataVik.Services.Legacy.Transport;
namespace QuataVik.Legacy
{
    /// <summary>
    /// ILegacyApiGateway is implemented through explicit forwarders that call the internal methods
    /// of the same name, so calls through the interface and direct internal calls run the same
    /// code.
    /// </summary>
    internal class NetFunc : ILegacyApiGateway
    {
        /// <summary>
        /// Shared by every operation: it supplies CurrentMainServer to JsAuth, IoFunc for file
        /// logging in catch blocks, Dlg for failure text and ExFunc for state strings and response
        /// checks.
        /// </summary>
        private readonly MainForm _mainForm;
        /// <summary>
        /// Used only by JsAuth; every other call goes through _requestExecutor.
        /// </summary>
        private readonly QuataVik.Services.Abstractions.ILegacyAuthApiClient _authApiClient;
        /// <summary>
        /// Built once in the constructor and reused by every ProcessWebApi overload, so all
        /// requests share the same route resolver, HTTP client factory, retry policy, error mapper
        /// and header applier.
        /// </summary>
        private readonly LegacyApiRequestExecutor _requestExecutor;
        internal NetFunc(
            MainForm mForm,
            QuataVik.Services.Abstractions.ILegacyAuthApiClient authApiClient,
            ILegacyApiRequestContentFactory contentFactory,
            ILegacyApiRouteResolver routeResolver,
            ILegacyHttpClientFactory httpClientFactory,
            ILegacyApiRetryPolicy retryPolicy,
            ILegacyApiErrorMapper errorMapper,
            ILegacyAuthorizationHeaderApplier authorizationHeaderApplier)
        {
            // Both guards throw ArgumentNullException at construction, because the methods below
            // dereference the form and the auth client with no null checks of their own.
            _mainForm = mForm ?? throw new ArgumentNullException(nameof(mForm));
            _authApiClient = authApiClient ?? throw new ArgumentNullException(nameof(authApiClient));
            // The form and the six transport collaborators go only to the executor; this class
            // holds no direct reference to them after construction.
            _requestExecutor = new LegacyApiRequestExecutor(
                _mainForm,
                contentFactory,
                routeResolver,
                httpClientFactory,
                retryPolicy,
                errorMapper,
                authorizationHeaderApplier);
        }
        /// <summary>
        /// Reads _mainForm.CurrentMainServer at each call, so a server change on the form takes
        /// effect on the next call. Unlike the operations below, this method has no try/catch, so
        /// exceptions from the auth client reach the caller.
        /// </summary>
        internal async Task<(bool Result, JsonWebToken Value)> JsAuth(string authTokenType, string authToken, Guid idUser)
        {
            return await _authApiClient.JsAuthAsync(
                _mainForm.CurrentMainServer,
                authTokenType,
                authToken,
                idUser);
        }
        /// <summary>
        /// The public overloads differ only in the enum type, which selects the domain operation.
        /// The enum is cast to Int32, and the authorize flag is true for every domain enum and
        /// false for ApiAuthorize.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiGallery gType, object sourceObject, string dataObject, SignProcessInfo signProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)gType, sourceObject, dataObject, true, signProcInfo);
        }
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiSignature sType, object sourceObject, string dataObject, SignProcessInfo signProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)sType, sourceObject, dataObject, true, signProcInfo);
        }
        /// <summary>
        /// The ApiAuthorize overloads are the only ones that pass false for bAuthorize. The
        /// executor receives that flag along with the request.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiAuthorize aType, object sourceObject, string dataObject, SignProcessInfo signProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)aType, sourceObject, dataObject, false, signProcInfo);
        }
        /// <summary>
        /// Core dispatcher for SignProcessInfo calls. On success it returns the executor's
        /// Response. On failure it returns the caller's dataObject unchanged instead of any
        /// response text. Every caller in this class passes string.Empty, so after a failed call
        /// TryEnsureApiSuccess sees an empty value and puts an empty message into the dialog.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, SignProcessInfo signProcInfo)
        {
            // Domain-specific executor entry point; each process-info type below has its own
            // ExecuteXxxAsync counterpart, and the overload is chosen by the static type of the
            // info argument.
            var request = await _requestExecutor.ExecuteSignAsync(xApi, type, sourceObject, bAuthorize, signProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }
        /// <summary>
        /// Prescription variant of the same pattern: the enum is cast to Int32 with the authorize
        /// flag set to true.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiPrescription pType, object sourceObject, string dataObject, PrescriptionProcessInfo prescriptionProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)pType, sourceObject, dataObject, true, prescriptionProcInfo);
        }
        /// <summary>
        /// ApiAuthorize over the prescription channel sends bAuthorize false.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiAuthorize aType, object sourceObject, string dataObject, PrescriptionProcessInfo prescriptionProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)aType, sourceObject, dataObject, false, prescriptionProcInfo);
        }
        /// <summary>
        /// Sends through ExecutePrescriptionAsync and, on failure, returns dataObject just as the
        /// signature dispatcher does.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, PrescriptionProcessInfo prescriptionProcInfo)
        {
            var request = await _requestExecutor.ExecutePrescriptionAsync(xApi, type, sourceObject, bAuthorize, prescriptionProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }
        /// <summary>
        /// Epoukaz variant: the enum is cast to Int32 with the authorize flag set to true.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiEpoukaz pType, object sourceObject, string dataObject, EpoukazProcessInfo epoukazProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)pType, sourceObject, dataObject, true, epoukazProcInfo);
        }
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiAuthorize aType, object sourceObject, string dataObject, EpoukazProcessInfo epoukazProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)aType, sourceObject, dataObject, false, epoukazProcInfo);
        }
        /// <summary>
        /// Sends through ExecuteEpoukazAsync; the success/failure mapping matches the other
        /// dispatchers.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, EpoukazProcessInfo epoukazProcInfo)
        {
            var request = await _requestExecutor.ExecuteEpoukazAsync(xApi, type, sourceObject, bAuthorize, epoukazProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }
        /// <summary>
        /// Payment-terminal variant: the enum is cast to Int32 with the authorize flag set to true.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiPaymentTerminal pType, object sourceObject, string dataObject, PaymentProcessInfo paymentProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)pType, sourceObject, dataObject, true, paymentProcInfo);
        }
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiAuthorize aType, object sourceObject, string dataObject, PaymentProcessInfo paymentProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)aType, sourceObject, dataObject, false, paymentProcInfo);
        }
        /// <summary>
        /// Sends through ExecutePaymentAsync; on failure it returns the caller's dataObject.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, PaymentProcessInfo paymentProcInfo)
        {
            var request = await _requestExecutor.ExecutePaymentAsync(xApi, type, sourceObject, bAuthorize, paymentProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }
        /// <summary>
        /// The CSSZ entry points use the separate names ProcessWebAPICssz and ProcessWebAPI. C#
        /// names are case-sensitive, so they never collide with the ProcessWebApi overloads.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebAPICssz(Api xAPI, APICSSZePodani pType, object sourceObject, string dataObject, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            return await ProcessWebAPI(xAPI, (Int32)pType, sourceObject, dataObject, true, csszepodaniProcInfo);
        }
        internal async Task<(bool Result, string Value)> ProcessWebAPICssz(Api xAPI, ApiAuthorize aType, object sourceObject, string dataObject, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            return await ProcessWebAPI(xAPI, (Int32)aType, sourceObject, dataObject, false, csszepodaniProcInfo);
        }
        /// <summary>
        /// Sends through ExecuteCsszAsync, with the same (true, Response) or (false, dataObject)
        /// result.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebAPI(Api xAPI, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            var request = await _requestExecutor.ExecuteCsszAsync(xAPI, type, sourceObject, bAuthorize, csszepodaniProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }
        /// <summary>
        /// POS variant: the Apipos value is cast to Int32 with the authorize flag set to true.
        /// </summary>
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Apipos gType, object sourceObject, string dataObject, PosProcessInfo posProcessInfo)
        {
            return await ProcessWebApi(xApi, (Int32)gType, sourceObject, dataObject, true, posProcessInfo);
        }
        internal async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, ApiAuthorize aType, object sourceObject, string dataObject, PosProcessInfo paymentProcInfo)
        {
            return await ProcessWebApi(xApi, (Int32)aType, sourceObject, dataObject, false, paymentProcInfo);
        }
        /// <summary>
        /// Sends through ExecutePosAsync; a failed call returns dataObject as the value.
        /// </summary>
        private async Task<(bool Result, string Value)> ProcessWebApi(Api xApi, Int32 type, object sourceObject, string dataObject, Boolean bAuthorize, PosProcessInfo paymentProcInfo)
        {
            var request = await _requestExecutor.ExecutePosAsync(xApi, type, sourceObject, bAuthorize, paymentProcInfo);

            return request.Success
                ? (true, request.Response)
                : (false, dataObject);
        }

        /// <summary>
        /// Each forwarder passes its arguments straight to the internal method and returns that
        /// method's task. Any behaviour, including exception handling, therefore lives in the
        /// internal methods.
        /// </summary>
        Task<bool> ILegacyApiGateway.GetSignatureIdList(SignProcessInfo signProcInfo, List<SignatureRequest> requests)
        {
            return GetSignatureIdList(signProcInfo, requests);
        }

        /// <summary>
        /// The internal method returns Array.Empty&lt;byte&gt;() on failure, so callers through the
        /// interface get an empty array rather than null.
        /// </summary>
        Task<(bool Success, byte[]? Data)> ILegacyApiGateway.ReadData(Guid idOwner, Guid idDocument, SignProcessInfo signProcInfo, byte[] data)
        {
            return ReadData(idOwner, idDocument, signProcInfo, data);
        }

        /// <summary>
        /// On failure the returned IdFile is the idFile passed in, because SaveData echoes its
        /// argument.
        /// </summary>
        Task<(bool Success, Guid IdFile)> ILegacyApiGateway.SaveData(Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            return SaveData(idOwner, idDocument, idMaster, signProcInfo, data, idFile);
        }

        /// <summary>
        /// On a failed Guid parse, SaveContractData returns Guid.Empty for IdFile. Earlier failures
        /// return the idFile passed in.
        /// </summary>
        Task<(bool Success, Guid IdFile)> ILegacyApiGateway.SaveContractData(Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            return SaveContractData(idOwner, idCompany, idRequest, idDocument, idMaster, signProcInfo, data, idFile);
        }

        Task<bool> ILegacyApiGateway.SetRequestState(Guid idRequest, SignProcessInfo signProcInfo, RequestState reqState)
        {
            return SetRequestState(idRequest, signProcInfo, reqState);
        }

        Task<bool> ILegacyApiGateway.AddTag(Guid idFile, string[] tagCodeList, SignProcessInfo signProcInfo)
        {
            return AddTag(idFile, tagCodeList, signProcInfo);
        }

        Task<bool> ILegacyApiGateway.SaveSignatureSettings(SignProcessInfo signProcInfo, SignatureSettings signSettings)
        {
            return SaveSignatureSettings(signProcInfo, signSettings);
        }

        Task<bool> ILegacyApiGateway.SaveSignatureSettings(PrescriptionProcessInfo prescriptionProcInfo, SignatureSettings signSettings)
        {
            return SaveSignatureSettings(prescriptionProcInfo, signSettings);
        }

        Task<bool> ILegacyApiGateway.SaveSignatureSettings(EpoukazProcessInfo epoukazProcInfo, SignatureSettings signSettings)
        {
            return SaveSignatureSettings(epoukazProcInfo, signSettings);
        }

        Task<bool> ILegacyApiGateway.SaveSignatureSettings(CSSZePodaniProcessInfo csszepodaniProcInfo, SignatureSettings signSettings)
        {
            return SaveSignatureSettings(csszepodaniProcInfo, signSettings);
        }

        Task<bool> ILegacyApiGateway.ReadData(PrescriptionProcessInfo prescriptionProcInfo, PrescriptionReadDataResponse prescriptionResponseItem)
        {
            return ReadData(prescriptionProcInfo, prescriptionResponseItem);
        }

        Task<bool> ILegacyApiGateway.ReadData(EpoukazProcessInfo epoukazProcInfo, EpoukazReadDataResponse epoukazResponseItem)
        {
            return ReadData(epoukazProcInfo, epoukazResponseItem);
        }

        Task<bool> ILegacyApiGateway.ReadData(CSSZePodaniProcessInfo csszepodaniProcInfo, CSSZePodaniReadDataResponse csszepodaniResponseItem)
        {
            return ReadData(csszepodaniProcInfo, csszepodaniResponseItem);
        }

        /// <summary>
        /// The payment and POS forwarders also carry a response object, which the internal method
        /// fills in place.
        /// </summary>
        Task<bool> ILegacyApiGateway.UpdateRequest(PaymentProcessInfo paymentProcInfo, UpdatePaymentTerminalRequest paymentTerminalRequestItem, UpdatePaymentTerminalResponse paymentTerminalResponseItem)
        {
            return UpdateRequest(paymentProcInfo, paymentTerminalRequestItem, paymentTerminalResponseItem);
        }

        Task<bool> ILegacyApiGateway.UpdateRequest(PrescriptionProcessInfo prescriptionProcInfo, UpdatePrescriptionRequest prescriptionRequestItem)
        {
            return UpdateRequest(prescriptionProcInfo, prescriptionRequestItem);
        }

        Task<bool> ILegacyApiGateway.UpdateRequest(EpoukazProcessInfo epoukazProcInfo, UpdateEpoukazRequest epoukazRequestItem)
        {
            return UpdateRequest(epoukazProcInfo, epoukazRequestItem);
        }

        Task<bool> ILegacyApiGateway.UpdateRequest(PosProcessInfo posProcessInfo, UpdatePosRequest updatePosRequestItem, UpdatePosResponse paymentTerminalResponseItem)
        {
            return UpdateRequest(posProcessInfo, updatePosRequestItem, paymentTerminalResponseItem);
        }

        Task<bool> ILegacyApiGateway.UpdateRequest(CSSZePodaniProcessInfo csszepodaniProcInfo, UpdateCSSZePodaniRequest csszeopdaniRequestItem)
        {
            return UpdateRequest(csszepodaniProcInfo, csszeopdaniRequestItem);
        }

        Task<bool> ILegacyApiGateway.GetRequestData(PosProcessInfo posProcessInfo, GetRequestDataRequest getRequestDataRequestItem, GetRequestDataResponse getRequestDataResponseItem)
        {
            return GetRequestData(posProcessInfo, getRequestDataRequestItem, getRequestDataResponseItem);
        }

        /// <summary>
        /// Fetches the signature requests for signProcInfo.Id and replaces the contents of the
        /// caller's list with them. If the call fails or throws before the clear, the caller's list
        /// keeps its previous contents.
        /// </summary>
        internal async Task<bool> GetSignatureIdList(SignProcessInfo signProcInfo, List<SignatureRequest> sList)
        {
            try
            {
                string dataStr = string.Empty;

                // The request is keyed only by the process info's Id; the executor receives the
                // whole signProcInfo separately.
                GetRequestsRequest getRequestsRequest = new GetRequestsRequest(signProcInfo.Id);

                // InitRequest is sent with the authorize flag true, since it uses the ApiSignature
                // overload.
                var apiRequest = await ProcessWebApi(Api.Signature, ApiSignature.InitRequest, getRequestsRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "InitRequest failed in GetSignatureIdList."))
                {
                    return false;
                }

                // A JSON null payload deserializes to null, which leaves the list empty after the
                // Clear below. Malformed JSON throws and is logged by the catch.
                List<SignatureRequest> deserializedList = JsonConvert.DeserializeObject<List<SignatureRequest>>(apiRequest.Value);
                // Clear runs only after deserialization succeeds, so a parse exception leaves the
                // caller's list as it was.
                sList.Clear();
                if (deserializedList != null)
                {
                    sList.AddRange(deserializedList);
                }

                // Any reply that gets this far, including an empty array, produces true.
                return sList.Count >= 0;
            }
            catch (System.Exception exp)
            {
                // Exceptions here go to the form's file log, not to the class logger, and the
                // dialog text is not touched.
                _mainForm.IoFunc.WriteLogFile("GetSignatureIDList", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Sends signSettings to CSSZ. The response body is not parsed, so transport success alone
        /// decides the result.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(CSSZePodaniProcessInfo csszepodaniProcInfo, SignatureSettings signSettings)
        {
            try
            {
                string dataStr = string.Empty;

                // Like the other CSSZ calls, this overload routes through Api.CSSZePodani; the
                // route chosen depends on that value.
                var apiRequest = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.SaveSettings, signSettings, dataStr, csszepodaniProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "SaveSettings failed (CSSZ)."))
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Downloads a document's bytes through the Signature API's ReadData. The reply is a JSON
        /// string holding Base64 text, which is decoded into bytes. Every failure path returns
        /// false with an empty array.
        /// </summary>
        internal async Task<(bool Result, byte[] Value)> ReadData(Guid idOwner, Guid idDocument, SignProcessInfo signProcInfo, byte[] data)
        {
            try
            {
                string dataStr = string.Empty;

                // The request is keyed by owner and document. The data argument is not used to
                // build it.
                PdfBytesRequest pdfBytesRequest = new PdfBytesRequest(idOwner, idDocument);

                var apiRequest = await ProcessWebApi(Api.Signature, ApiSignature.ReadData, pdfBytesRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "ReadData failed (Signature API)."))
                {
                    return (false, Array.Empty<byte>());
                }

                // The payload is decoded twice: first from JSON into a .NET string, which strips
                // the quotes and escapes, then from Base64 into bytes.
                string serializedString = JsonConvert.DeserializeObject<string>(apiRequest.Value);
                // Null, empty or whitespace-only text counts as failure here, before
                // Convert.FromBase64String sees it.
                if (string.IsNullOrWhiteSpace(serializedString))
                {
                    logger.Error("ReadData returned empty payload.");
                    return (false, Array.Empty<byte>());
                }

                // Text that is not valid Base64 throws FormatException, which the catch below logs
                // and turns into (false, empty array).
                return (true, Convert.FromBase64String(serializedString));
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", exp.Message);
                return (false, Array.Empty<byte>());
            }
        }
        /// <summary>
        /// Reads CSSZ data for csszepodaniProcInfo.Id and copies the reply into the caller's
        /// response object. The result is true only when nempriBase64 arrived non-empty.
        /// </summary>
        internal async Task<bool> ReadData(CSSZePodaniProcessInfo csszepodaniProcInfo, CSSZePodaniReadDataResponse csszepodaniResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                CSSZePodaniReadDataRequest csszepodaniReadDataRequest = new CSSZePodaniReadDataRequest(csszepodaniProcInfo.Id);

                var apiRequest = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.ReadData, csszepodaniReadDataRequest, dataStr, csszepodaniProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "ReadData failed (CSSZ)."))
                {
                    return false;
                }

                // Exactly four fields are copied; any other properties on the caller's object keep
                // their previous values. If deserialization fails, nothing is copied.
                if (!TryDeserializePayloadAndApply<CSSZePodaniReadDataResponse>(
                        apiRequest.Value,
                        "CSSZ ReadData response deserialization returned null.",
                        responseData =>
                        {
                            csszepodaniResponseItem.created = responseData.created;
                            csszepodaniResponseItem.idOwner = responseData.idOwner;
                            csszepodaniResponseItem.idRequest = responseData.idRequest;
                            csszepodaniResponseItem.nempriBase64 = responseData.nempriBase64;
                        }))
                {
                    return false;
                }
                // A reply that parses but has a null or empty nempriBase64 returns false, even
                // though the fields were already copied into the caller's object.
                return !string.IsNullOrEmpty(csszepodaniResponseItem.nempriBase64);
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Uploads signed PDF bytes to the gallery under idMaster and returns the new file id. It
        /// first fetches DocumentInfo to get the creation time and data type that name and classify
        /// the upload.
        /// </summary>
        internal async Task<(bool Result, Guid Value)> SaveData(Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            try
            {
                string dataStr = string.Empty;
                // Null or zero-length data is rejected before any network call is made.
                if (data == null || data.Length == 0)
                {
                    logger.Error("SaveData called with empty data.");
                    return (false, idFile);
                }
                // GetDocumentInfo fills this instance in place, so it must exist before the call.
                DocumentInfo docInfo = new();
                if (!await GetDocumentInfo(idOwner, idDocument, docInfo, signProcInfo))
                {
                    logger.Error("GetDocumentInfo failed in SaveData.");
                    return (false, idFile);
                }
                // SignedFileName, when set, is used as a composite format string with DateCreated
                // supplied as both {0} and {1}. When blank, the default "{0:yyyyMMddHHmmss}"
                // yields a 14-digit stamp: 4 year, 2 month, 2 day, 2 hour, 2 minute and 2 second
                // digits. A brace that is not part of a placeholder in SignedFileName makes
                // string.Format throw FormatException, which the catch logs.
                String fileName = string.Format(string.IsNullOrWhiteSpace(signProcInfo.SignedFileName) ? "{0:yyyyMMddHHmmss}" : signProcInfo.SignedFileName, docInfo.DateCreated, docInfo.DateCreated);
                // The content type is fixed to application/pdf whatever the bytes are, and
                // LockReport is passed through from the process info.
                UploadRequest upLoadFileRequest = new UploadRequest(idOwner, idMaster, docInfo.DataType, fileName, "application/pdf", data, signProcInfo.LockReport);

                var apiRequest = await ProcessWebApi(Api.Gallery, ApiGallery.Upload, upLoadFileRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "Gallery Upload failed."))
                {
                    return (false, idFile);
                }

                // A Guid.Empty result or an unparseable payload counts as failure, and the
                // original idFile is returned unchanged.
                if (!TryDeserializeGuidPayload(apiRequest.Value, "Gallery Upload Guid deserialization failed.", out Guid idFileResult))
                {
                    return (false, idFile);
                }
                return (true, idFileResult);
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveData", exp.Message);
                return (false, idFile);
            }
        }
        /// <summary>
        /// Same flow as SaveData, but uses UploadSignedDocument. The request also carries the
        /// company, the request id, the connection id and the source document id, which link the
        /// upload to a contract request.
        /// </summary>
        internal async Task<(bool Result, Guid Value)> SaveContractData(Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            try
            {
                string dataStr = string.Empty;
                // Empty data is rejected before any network call.
                if (data == null || data.Length == 0)
                {
                    logger.Error("SaveContractData called with empty data.");
                    return (false, idFile);
                }
                DocumentInfo docInfo = new();
                if (!await GetDocumentInfo(idOwner, idDocument, docInfo, signProcInfo))
                {
                    logger.Error("GetDocumentInfo failed in SaveContractData.");
                    return (false, idFile);
                }
                // File name rule identical to SaveData: SignedFileName as a format string, or the
                // 14-digit default stamp.
                String fileName = string.Format(string.IsNullOrWhiteSpace(signProcInfo.SignedFileName) ? "{0:yyyyMMddHHmmss}" : signProcInfo.SignedFileName, docInfo.DateCreated, docInfo.DateCreated);
                // The literal "SUCCESS" is sent as a status value inside the request, alongside
                // signProcInfo.IdConnection.
                UploadSignedDocumentRequest upLoadFileRequest = new UploadSignedDocumentRequest(
                    idOwner,
                    idCompany,
                    idRequest,
                    signProcInfo.IdConnection,
                    "SUCCESS",
                    idDocument,
                    idMaster,
                    docInfo.DataType,
                    fileName,
                    "application/pdf",
                    data,
                    signProcInfo.LockReport);

                var apiRequest = await ProcessWebApi(Api.Gallery, ApiGallery.UploadSignedDocument, upLoadFileRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "UploadSignedDocument failed."))
                {
                    return (false, idFile);
                }

                // Here idFile itself is the out target, so a failed parse overwrites it with
                // Guid.Empty before it is returned. This differs from SaveData, which keeps the
                // caller's value.
                if (!TryDeserializeGuidPayload(apiRequest.Value, "UploadSignedDocument Guid deserialization failed.", out idFile))
                {
                    return (false, idFile);
                }
                return (true, idFile);
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveData", exp.Message);
                return (false, idFile);
            }
        }
        /// <summary>
        /// Fetches metadata for one document and writes it into the caller's docInfo. SaveData and
        /// SaveContractData call it before uploading.
        /// </summary>
        internal async Task<bool> GetDocumentInfo(Guid idOwner, Guid idDocument, DocumentInfo docInfo, SignProcessInfo signProcInfo)
        {
            try
            {
                string dataStr = string.Empty;

                DocInfoRequest docInfoRequest = new DocInfoRequest(idOwner, idDocument);

                // Sent with the authorize flag true, through the Signature domain.
                var apiRequest = await ProcessWebApi(Api.Signature, ApiSignature.DocumentInfo, docInfoRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "DocumentInfo failed."))
                {
                    return false;
                }
                
                // Only DateCreated and DataType are copied into docInfo; the two upload methods
                // read just those.
                if (!TryDeserializePayloadAndApply<DocumentInfo>(
                        apiRequest.Value,
                        "DocumentInfo deserialization returned null.",
                        parsedDocInfo =>
                        {
                            docInfo.DateCreated = parsedDocInfo.DateCreated;
                            docInfo.DataType = parsedDocInfo.DataType;
                        }))
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("GetDocumentInfo", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Converts a failed call into user-visible text and a log entry. The text comes from
        /// GetNetworkExceptionMessage on the returned value, and the fixed errorMessage goes only
        /// to the log. A successful result returns true without side effects.
        /// </summary>
        private bool TryEnsureApiSuccess((bool Result, string Value) apiRequest, string errorMessage)
        {
            if (apiRequest.Result)
            {
                return true;
            }

            // The dialog is updated before the log write; an empty or unparseable value produces
            // empty dialog text.
            _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(apiRequest.Value));
            logger.Error(errorMessage);
            return false;
        }
        /// <summary>
        /// Parses a JSON-encoded Guid, for example a quoted 36-character id. Guid.Empty counts as
        /// failure, and any exception is logged with the error message.
        /// </summary>
        private bool TryDeserializeGuidPayload(string payload, string errorMessage, out Guid value)
        {
            // Assigned first so that the out value is Guid.Empty on every failure path, including
            // exceptions.
            value = Guid.Empty;
            try
            {
                value = JsonConvert.DeserializeObject<Guid>(payload);
                // An all-zero id is not accepted as a file id, so callers treat it like a parse
                // failure.
                if (value == Guid.Empty)
                {
                    logger.Error(errorMessage);
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                logger.Error(exp, errorMessage);
                return false;
            }
        }
        /// <summary>
        /// Sends a new state for idRequest and returns the boolean the server replies with.
        /// </summary>
        internal async Task<bool> SetRequestState(Guid idRequest, SignProcessInfo signProcInfo, RequestState reqState)
        {
            try
            {
                string dataStr = string.Empty;

                // The enum is turned into the wire string by ExFunc.GetRequestStateString, and the
                // connection id from the process info is sent with it.
                SetRequestStateRequest setRequestStateRequest = new SetRequestStateRequest(idRequest, _mainForm.ExFunc.GetRequestStateString(reqState), signProcInfo.IdConnection);

                var apiRequest = await ProcessWebApi(Api.Signature, ApiSignature.SetRequestState, setRequestStateRequest, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "SetRequestState failed."))
                    return false;

                // The helper returns true whenever the payload parses, so the server's own answer
                // is returned separately through parsedSetRequestStateValue. For example, a
                // "false" payload makes this method return false.
                if (!TryParseBooleanPayload(apiRequest.Value, "SetRequestState returned false.", out bool parsedSetRequestStateValue))
                {
                    return false;
                }
                return parsedSetRequestStateValue;
            }
            catch (System.Exception exp)
            {
                // The catch writes its file-log entry under the "CloseRequest" tag.
                _mainForm.IoFunc.WriteLogFile("CloseRequest", exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Attaches system tags to one file, one API call per tag and in array order. It stops at
        /// the first failure; tags sent before that point are not rolled back.
        /// </summary>
        internal async Task<bool> AddTag(Guid idFile, string[] tagCodeList, SignProcessInfo signProcInfo)
        {
            try
            {
                // A null or empty tag list returns true without any network call.
                if (tagCodeList == null || tagCodeList.Length == 0)
                {
                    return true;
                }

                // Calls are awaited one after another. With three tags where the second returns
                // false, the first is already applied, the third is never sent and the method
                // returns false.
                for (int i = 0; i < tagCodeList.Length; i++)
                {
                    PutFileSystemTagRequest putFileSystemTagRequest = new PutFileSystemTagRequest(idFile, tagCodeList[i]);

                    string dataStr = string.Empty;

                    // A fresh empty dataStr per iteration means a failed call's value is empty,
                    // the same as in the other operations.
                    var apiRequest = await ProcessWebApi(Api.Gallery, ApiGallery.AddSystemTag, putFileSystemTagRequest, dataStr, signProcInfo);
                    if (!TryEnsureApiSuccess(apiRequest, "AddSystemTag failed for tag " + tagCodeList[i]))
                    {
                        return false;
                    }

                    if (!TryParseBooleanPayload(apiRequest.Value, "AddSystemTag returned false.", out bool parsedAddTagValue))
                    {
                        return false;
                    }
                    // The parse helper succeeds on "false" as well, so the parsed value is checked
                    // on its own to stop the loop.
                    if (!parsedAddTagValue)
                    {
                        return false;
                    }

                }
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("AddTag", exp.Message);
                return false;
            }

            // Reached only when every tag returned true, or when the list was empty.
            return true;
        }
        /// <summary>
        /// Pulls the ExceptionMessage field out of a JSON error body. It returns an empty string
        /// for blank input, input that is not a JSON object, or input without that field.
        /// </summary>
        internal string GetNetworkExceptionMessage(string dataStr)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(dataStr))
                {
                    return string.Empty;
                }

                // For a body like {"ExceptionMessage":"Timeout"} the result is "Timeout". A JSON
                // array or plain text makes DeserializeObject<JObject> throw, which the catch
                // below turns into an empty string.
                var payload = JsonConvert.DeserializeObject<JObject>(dataStr);
                return payload?["ExceptionMessage"]?.Value<string>() ?? string.Empty;
            }
            catch
            {
                logger.Error("Failed to parse network exception message.");
                return string.Empty;
            }
        }
        /// <summary>
        /// Signature-domain settings save. As with the CSSZ variant, the response body is ignored,
        /// so only transport success matters.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(SignProcessInfo signProcInfo, SignatureSettings signSettings)
        {
            try
            {
                string dataStr = string.Empty;


                var apiRequest = await ProcessWebApi(Api.Signature, ApiSignature.SaveSettings, signSettings, dataStr, signProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "SaveSignatureSettings failed (Signature)."))
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Prescription-domain settings save; the result depends only on whether the call
        /// succeeded.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(PrescriptionProcessInfo prescriptionProcInfo, SignatureSettings signSettings)
        {
            try
            {
                string dataStr = string.Empty;


                var apiRequest = await ProcessWebApi(Api.Prescription, ApiPrescription.SaveSettings, signSettings, dataStr, prescriptionProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "SaveSignatureSettings failed (Prescription)."))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Epoukaz-domain settings save; no payload parsing is done.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(EpoukazProcessInfo epoukazProcInfo, SignatureSettings signSettings)
        {
            try
            {
                string dataStr = string.Empty;


                var apiRequest = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.SaveSettings, signSettings, dataStr, epoukazProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "SaveSignatureSettings failed (Epoukaz)."))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Reads prescription data for prescriptionProcInfo.Id and copies five fields into the
        /// caller's object. The result is true only when SourceXml is non-empty.
        /// </summary>
        internal async Task<bool> ReadData(PrescriptionProcessInfo prescriptionProcInfo, PrescriptionReadDataResponse prescriptionResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                PrescriptionReadDataRequest prescriptionReadDataRequest = new PrescriptionReadDataRequest(prescriptionProcInfo.Id);

                var apiRequest = await ProcessWebApi(Api.Prescription, ApiPrescription.ReadData, prescriptionReadDataRequest, dataStr, prescriptionProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "ReadData failed (Prescription)."))
                {
                    return false;
                }

                if (!TryDeserializePayloadAndApply<PrescriptionReadDataResponse>(
                        apiRequest.Value,
                        "Prescription ReadData deserialization returned null.",
                        responseData =>
                        {
                            // The fields are copied only when deserialization produced an object.
                            // Otherwise the caller's object is untouched.
                            prescriptionResponseItem.Created = responseData.Created;
                            prescriptionResponseItem.SourceXml = responseData.SourceXml;
                            prescriptionResponseItem.IdMedicalPrescription = responseData.IdMedicalPrescription;
                            prescriptionResponseItem.IdRequest = responseData.IdRequest;
                            prescriptionResponseItem.IdOwner = responseData.IdOwner;
                        }))
                {
                    return false;
                }
                // The fields are already copied when SourceXml turns out to be empty, so the
                // caller's object can hold an id with no XML while the method returns false.
                return !string.IsNullOrEmpty(prescriptionResponseItem.SourceXml);
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Epoukaz counterpart of the prescription ReadData, with the same five fields and the same
        /// SourceXml rule for success.
        /// </summary>
        internal async Task<bool> ReadData(EpoukazProcessInfo epoukazProcInfo, EpoukazReadDataResponse epoukazResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                EpoukazReadDataRequest epoukazReadDataRequest = new EpoukazReadDataRequest(epoukazProcInfo.Id);

                var apiRequest = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.ReadData, epoukazReadDataRequest, dataStr, epoukazProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "ReadData failed (Epoukaz)."))
                {
                    return false;
                }

                if (!TryDeserializePayloadAndApply<EpoukazReadDataResponse>(
                        apiRequest.Value,
                        "Epoukaz ReadData deserialization returned null.",
                        responseData =>
                        {
                            // The same field names as the prescription response, including
                            // IdMedicalPrescription.
                            epoukazResponseItem.Created = responseData.Created;
                            epoukazResponseItem.SourceXml = responseData.SourceXml;
                            epoukazResponseItem.IdMedicalPrescription = responseData.IdMedicalPrescription;
                            epoukazResponseItem.IdRequest = responseData.IdRequest;
                            epoukazResponseItem.IdOwner = responseData.IdOwner;
                        }))
                {
                    return false;
                }
                // Success needs non-empty SourceXml, just as in the prescription read.
                return !string.IsNullOrEmpty(epoukazResponseItem.SourceXml);
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Updates a payment-terminal request. It stamps identifiers from paymentProcInfo into the
        /// request, sends it, checks the raw reply with ExFunc.CheckResponseData and copies Status
        /// and Timeout into the caller's response object. The result is the returned Status, where
        /// null counts as false.
        /// </summary>
        internal async Task<bool> UpdateRequest(PaymentProcessInfo paymentProcInfo, UpdatePaymentTerminalRequest paymentTerminalRequestItem, UpdatePaymentTerminalResponse paymentTerminalResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                // IdRequest is nullable; without it the request cannot be addressed, so the method
                // fails before any network call.
                if (paymentProcInfo.IdRequest == null)
                {
                    logger.Error("PaymentTerminal UpdateRequest missing IdRequest.");
                    return false;
                }

                // These three fields are overwritten on the caller's request object, so values the
                // caller set there are replaced by those from the process info.
                paymentTerminalRequestItem.TerminalType = paymentProcInfo.TerminalTypeStr;
                paymentTerminalRequestItem.IdRequest = paymentProcInfo.IdRequest.Value;
                paymentTerminalRequestItem.IdConnection = paymentProcInfo.IdConnection;

                var apiRequest = await ProcessWebApi(Api.PaymentTerminal, ApiPaymentTerminal.UpdateRequest, paymentTerminalRequestItem, dataStr, paymentProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "PaymentTerminal UpdateRequest failed."))
                {
                    return false;
                }

                // CheckResponseData receives the caller's response object and the raw payload
                // before this class deserializes anything. A false result stops the method before
                // any field is copied.
                if (!_mainForm.ExFunc.CheckResponseData(paymentTerminalResponseItem, apiRequest.Value))
                {
                    logger.Error("CheckResponseData returned false for PaymentTerminal UpdateRequest.");
                    return false;
                }

                // Status and Timeout are copied from the payload even when Status is false or
                // null. The return value is Status with null treated as false.
                return TryApplyTerminalUpdateResponse<UpdatePaymentTerminalResponse>(
                    apiRequest.Value,
                    "UpdatePaymentTerminalResponse deserialization returned null.",
                    "PaymentTerminal UpdateRequest status is false.",
                    value => paymentTerminalResponseItem.Status = value,
                    value => paymentTerminalResponseItem.Timeout = value,
                    response => response.Status,
                    response => response.Timeout);
            }
            catch (System.Exception exp)
            {
                // This catch writes to the console as well as to the file log.
                Console.WriteLine("UpdateRequest: {0}", exp.Message);
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Sends a prescription update. It succeeds whenever the call succeeds and the payload
        /// parses as a boolean; a parsed false is only logged by the helper.
        /// </summary>
        internal async Task<bool> UpdateRequest(PrescriptionProcessInfo prescriptionProcInfo, UpdatePrescriptionRequest prescriptionRequestItem)
        {
            try
            {
                string dataStr = string.Empty;

                var apiRequest = await ProcessWebApi(Api.Prescription, ApiPrescription.UpdateRequest, prescriptionRequestItem, dataStr, prescriptionProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "Prescription UpdateRequest failed."))
                    return false;
                // A payload such as "yes", which Convert.ToBoolean cannot parse, makes this return
                // false.
                if (!TryParseBooleanPayload(apiRequest.Value, "Prescription UpdateRequest returned false.", out bool parsedPrescriptionUpdateValue))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Epoukaz update with the same rule: transport success plus a parseable boolean payload.
        /// </summary>
        internal async Task<bool> UpdateRequest(EpoukazProcessInfo epoukazProcInfo, UpdateEpoukazRequest epoukazRequestItem)
        {
            try
            {
                string dataStr = string.Empty;

                var apiRequest = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.UpdateRequest, epoukazRequestItem, dataStr, epoukazProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "Epoukaz UpdateRequest failed."))
                    return false;
                if (!TryParseBooleanPayload(apiRequest.Value, "Epoukaz UpdateRequest returned false.", out bool parsedEpoukazUpdateValue))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", exp.Message);
                return false;
            }
        }
        /// <summary>
        /// POS version of the terminal update. The flow matches the payment-terminal UpdateRequest,
        /// except that the connection id is normalized and exceptions go to the class logger.
        /// </summary>
        internal async Task<bool> UpdateRequest(PosProcessInfo posProcessInfo, UpdatePosRequest updatePosRequestItem, UpdatePosResponse paymentTerminalResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                // Fails before sending when the process info has no IdRequest.
                if (!posProcessInfo.IdRequest.HasValue)
                {
                    logger.Error("POS UpdateRequest missing IdRequest.");
                    return false;
                }

                updatePosRequestItem.TerminalType = posProcessInfo.TerminalTypeStr;
                updatePosRequestItem.IdRequest = posProcessInfo.IdRequest.Value;
                // A null, empty or whitespace-only connection id is sent as an empty string. For
                // example, "  " becomes "", while "abc" is sent as is.
                updatePosRequestItem.IdConnection = !string.IsNullOrWhiteSpace(posProcessInfo.IdConnection)
                    ? posProcessInfo.IdConnection
                    : string.Empty;

                var apiRequest = await ProcessWebApi(Api.Pos, Apipos.UpdateRequest, updatePosRequestItem, dataStr, posProcessInfo);
                if (!TryEnsureApiSuccess(apiRequest, "POS UpdateRequest failed."))
                {
                    return false;
                }

                // The raw reply must pass CheckResponseData before Status and Timeout are copied.
                if (!_mainForm.ExFunc.CheckResponseData(paymentTerminalResponseItem, apiRequest.Value))
                {
                    logger.Error("CheckResponseData returned false for POS UpdateRequest.");
                    return false;
                }

                // Returns the reply's Status, with null counted as false, after storing Status and
                // Timeout on the caller's object.
                return TryApplyTerminalUpdateResponse<UpdatePosResponse>(
                    apiRequest.Value,
                    "UpdatePosResponse deserialization returned null.",
                    "POS UpdateRequest status is false.",
                    value => paymentTerminalResponseItem.Status = value,
                    value => paymentTerminalResponseItem.Timeout = value,
                    response => response.Status,
                    response => response.Timeout);
            }
            catch (System.Exception exp)
            {
                // Unlike the payment-terminal version, this catch logs through the class logger
                // with the exception attached rather than through IoFunc.
                logger.Error(exp, "POS UpdateRequest failed");
                return false;
            }
        }
        /// <summary>
        /// CSSZ update over ProcessWebAPICssz. It succeeds when the call succeeds and the payload
        /// parses as a boolean.
        /// </summary>
        internal async Task<bool> UpdateRequest(CSSZePodaniProcessInfo csszepodaniProcInfo, UpdateCSSZePodaniRequest csszeopdaniRequestItem)
        {
            try
            {
                string dataStr = string.Empty;
                
                var apiRequest = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.UpdateRequest, csszeopdaniRequestItem, dataStr, csszepodaniProcInfo);
                if (!TryEnsureApiSuccess(apiRequest, "CSSZ UpdateRequest failed."))
                    return false;
                if (!TryParseBooleanPayload(apiRequest.Value, "CSSZ UpdateRequest returned false.", out bool parsedCsszUpdateValue))
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                logger.Error(exp, "CSSZ UpdateRequest failed");
                return false;
            }
        }
        /// <summary>
        /// Fetches POS request data. The request identifiers are stamped from posProcessInfo, the
        /// raw reply is checked, and Commands, IdInvoice and IdRequest are copied into the caller's
        /// response object.
        /// </summary>
        internal async Task<bool> GetRequestData(PosProcessInfo posProcessInfo, GetRequestDataRequest getRequestDataRequestItem, GetRequestDataResponse getRequestDataResponseItem)
        {
            try
            {
                string dataStr = string.Empty;

                if (!posProcessInfo.IdRequest.HasValue)
                {
                    logger.Error("POS GetRequestData missing IdRequest.");
                    return false;
                }

                // IdRequest comes from the already-checked nullable, and IdInvoice is copied as
                // is. The connection id is normalized to an empty string when blank.
                getRequestDataRequestItem.IdRequest = posProcessInfo.IdRequest.Value;
                getRequestDataRequestItem.IdInvoice = posProcessInfo.IdInvoice;
                getRequestDataRequestItem.IdConnection = !string.IsNullOrWhiteSpace(posProcessInfo.IdConnection)
                    ? posProcessInfo.IdConnection
                    : string.Empty;

                var apiRequest = await ProcessWebApi(Api.Pos, Apipos.GetRequestData, getRequestDataRequestItem, dataStr, posProcessInfo);
                if (!TryEnsureApiSuccess(apiRequest, "POS GetRequestData failed."))
                {
                    return false;
                }

                // The same pre-check as the update calls; if it fails, no response fields are
                // written.
                if (!_mainForm.ExFunc.CheckResponseData(getRequestDataResponseItem, apiRequest.Value))
                {
                    logger.Error("CheckResponseData returned false for POS GetRequestData.");
                    return false;
                }

                // Only three fields are copied. The method returns true whenever deserialization
                // yields an object, whatever those fields hold.
                if (!TryDeserializePayloadAndApply<GetRequestDataResponse>(
                        apiRequest.Value,
                        "GetRequestDataResponse deserialization returned null.",
                        responseData =>
                        {
                            getRequestDataResponseItem.Commands = responseData.Commands;
                            getRequestDataResponseItem.IdInvoice = responseData.IdInvoice;
                            getRequestDataResponseItem.IdRequest = responseData.IdRequest;
                        }))
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exp)
            {
                logger.Error(exp, "POS GetRequestData failed");
                return false;
            }
        }
        /// <summary>
        /// Reports whether the payload parsed, not whether it was true; the parsed value comes back
        /// through the out parameter. A false value is logged with the caller's message but still
        /// returns true.
        /// </summary>
        private bool TryParseBooleanPayload(string payload, string falseLogMessage, out bool value)
        {
            value = false;
            try
            {
                // Convert.ToBoolean(string) accepts "true" or "false" in any letter case, with
                // surrounding whitespace. A null string yields false, and text such as "1" throws
                // FormatException, which is logged here so the method returns false.
                value = Convert.ToBoolean(payload);
                if (!value)
                {
                    logger.Error(falseLogMessage);
                }
                return true;
            }
            catch (System.Exception exp)
            {
                logger.Error(exp, "Failed to parse boolean payload.");
                return false;
            }
        }
        /// <summary>
        /// Shared JSON-to-object step for the helpers. Both a null result, as from a JSON null
        /// payload, and a thrown exception are logged with errorMessage and return false.
        /// </summary>
        private bool TryDeserializePayload<T>(string payload, string errorMessage, out T value)
            where T : class
        {
            value = null;
            try
            {
                value = JsonConvert.DeserializeObject<T>(payload);
                if (value == null)
                {
                    logger.Error(errorMessage);
                    return false;
                }
                return true;
            }
            catch (System.Exception exp)
            {
                logger.Error(exp, errorMessage);
                return false;
            }
        }
        /// <summary>
        /// Runs apply only on a non-null deserialized object. Callers use it to copy selected
        /// fields into an object they already hold, rather than replace that object.
        /// </summary>
        private bool TryDeserializePayloadAndApply<T>(
            string payload,
            string errorMessage,
            Action<T> apply)
            where T : class
        {
            if (!TryDeserializePayload(payload, errorMessage, out T value))
            {
                return false;
            }

            apply(value);
            return true;
        }
        /// <summary>
        /// Shared tail of the payment-terminal and POS updates. It deserializes the reply, stores
        /// Status and Timeout through the setters and returns Status as a plain bool. The getter
        /// and setter delegates let both response types share it without a common base type.
        /// </summary>
        private bool TryApplyTerminalUpdateResponse<TResponse>(
            string payload,
            string deserializationErrorMessage,
            string statusFalseMessage,
            Action<bool?> setStatus,
            Action<bool?> setTimeout,
            Func<TResponse, bool?> getStatus,
            Func<TResponse, bool?> getTimeout)
            where TResponse : class
        {
            // Captured by the lambda below, so the status read inside apply is still available
            // after TryDeserializePayloadAndApply returns.
            bool? statusValue = null;
            if (!TryDeserializePayloadAndApply<TResponse>(
                    payload,
                    deserializationErrorMessage,
                    response =>
                    {
                        statusValue = getStatus(response);
                        setStatus(statusValue);
                        // Timeout is copied as it arrived, including null, and does not affect the
                        // result.
                        setTimeout(getTimeout(response));
                    }))
            {
                return false;
            }

            // GetValueOrDefault maps null to false. For example, {"Status":null,"Timeout":true}
            // stores null and true, logs statusFalseMessage and returns false.
            bool ok = statusValue.GetValueOrDefault();
            if (!ok)
            {
                logger.Error(statusFalseMessage);
            }

            return ok;
        }
        /// <summary>
        /// A single static logger shared by all instances, created from NLog's current-class logger
        /// and wrapped by FastLog.Wrap; the catch blocks use either this logger or the form's
        /// IoFunc file log.
        /// </summary>
        private static readonly QuataVik.Services.Logging.FastLog logger =
            QuataVik.Services.Logging.FastLog.Wrap(
                NLog.LogManager.GetCurrentClassLogger());
    }
}
