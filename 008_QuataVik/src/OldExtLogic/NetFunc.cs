/*
 * Wraps the application's HTTP calls to one configured server, covering token login, document
 * signing, gallery upload and tagging, prescription, e-order, payment terminal, POS and CSSZ
 * ePodani requests. Each public method builds a request object and passes it to a private
 * ProcessWebApi worker chosen by overload. The worker asks GetApiInfo, which calls GetApiPath, for
 * the URL and HTTP verb. It asks GetRequestContent for the body, then sends the request on a fresh
 * HttpClient and returns a success flag with the response text. The public methods then
 * deserialize that text, copy fields into objects the caller passed in, and send failures to the
 * main form's dialog and log.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using NLog;
using Newtonsoft.Json;
using T_REC_Data;
using QuataVik.Helpers;

namespace QuataVik.OldExtLogic
{
    /// <summary>
    /// Holds no per-request state beyond the main form reference, so each call builds its own
    /// HttpClient, request and content and disposes of the client and request before it returns.
    /// </summary>
    internal class NetFunc
    {
        /// <summary>
        /// Set once in the constructor and read by the public methods to reach the form's Dlg
        /// (error text for the user), IoFunc (log file) and ExFunc (request-state strings and
        /// response checks).
        /// </summary>
        private readonly MainForm _mainForm;

        /// <summary>
        /// Shared static NLog logger for every instance; the workers log Fatal on exceptions and
        /// Error on failed lookups or non-success status codes.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stores the main form reference; the public methods later dereference it without a null
        /// check, so a null form surfaces only when one of them reports a failure.
        /// </summary>
        internal NetFunc(MainForm mForm)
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
        /// Posts a token request to the JsAuth endpoint and returns the JsonWebToken from the
        /// reply. It builds its own request and body and does not go through ProcessWebApi or
        /// GetRequestContent. Any failure, whether URL lookup, HTTP status, both parse attempts or
        /// an exception, gives (false, null).
        /// </summary>
        internal async Task<(bool status, JsonWebToken jwt)> JsAuth(string authTokenType, string authToken, Guid idUser)
        {
            try
            {
                HttpMethod reqMethod = null;
                string apiAddress = string.Empty;

                // The type argument 1 has no effect here, because GetApiPath ignores type for
                // Api.JsAuth and always yields the POST verb with the api/JsAuth path under
                // MainServer.
                if (!GetApiInfo(Api.JsAuth, 1, ref apiAddress, ref reqMethod))
                {
                    logger.Error("GetApiInfo failed for JsAuth endpoint.");
                    return (false, null);
                }

                // A configuration switch replaces the server URL with a fixed local endpoint. This
                // happens after GetApiInfo, so the verb still comes from GetApiPath and the idUser
                // query below is still appended.
                if (AppConfig.Get<bool>("Local:UseLocalTorterexJsAuth"))
                    apiAddress = "http://localhost:12345/api/JsAuth";

                // Appends idUser as a query parameter, using '&' if the address already has a
                // query and '?' if not. An empty Guid adds nothing to the URL, though it is still
                // serialized into the body below.
                if (idUser != Guid.Empty)
                {
                    apiAddress = apiAddress.Contains('?')
                        ? apiAddress + "&idUser=" + idUser
                        : apiAddress + "?idUser=" + idUser;
                }

                // A new handler and client are made per call; disposing the client also disposes
                // this handler, because the constructor that takes a handler disposes it by
                // default.
                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        req.Headers.Authorization = new AuthenticationHeaderValue(authTokenType, authToken);

                        // The body is the idUser Guid serialized by Json.NET as a quoted JSON
                        // string. GetRequestContent's JsAuth branch, which sends an empty object,
                        // is not used on this path.
                        req.Content = new StringContent(JsonConvert.SerializeObject(idUser), Encoding.UTF8, "application/json");

                        // The body is read before the status is checked, but it is only used on
                        // the success path; a non-success code logs the numeric status and returns
                        // (false, null).
                        var response = await httpClient.SendAsync(req);
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        if (!response.IsSuccessStatusCode)
                        {
                            logger.Error($"JsAuth returned status {(int) response.StatusCode}");
                            return (false, null);
                        }

                        // First tries the reply as an ApiReturnValue wrapper. A parse failure here
                        // is logged and the method falls through to the raw-token attempt rather
                        // than returning.
                        try
                        {
                            var apiReturn = JsonConvert.DeserializeObject<ApiReturnValue<JsonWebToken>>(responseJsonStr);
                            // Returns only when a wrapper with non-null Data is found. Because
                            // Data is non-null at that point, the status part is always true here,
                            // whatever Success holds.
                            if (apiReturn != null && apiReturn.Data != null)
                                return (apiReturn.Success || apiReturn.Data != null, apiReturn.Data);
                        }
                        catch (Exception wrapEx)
                        {
                            logger.Error(wrapEx, "Failed to deserialize ApiReturnValue<JsonWebToken>");
                        }

                        // Fallback for replies that are the bare token object. This is also
                        // reached when the wrapper parsed but its Data was null, for example when
                        // the token fields sit at the top level and none of them map onto the
                        // wrapper's properties.
                        try
                        {
                            JsonWebToken jwTkn = JsonConvert.DeserializeObject<JsonWebToken>(responseJsonStr);
                            return (jwTkn != null, jwTkn);
                        }
                        catch (Exception rawEx)
                        {
                            logger.Error(rawEx, "Failed to deserialize JsonWebToken directly");
                            return (false, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from URL lookup, request building and sending (including a
                // null verb or a malformed address), logs them as Fatal, and reports failure
                // instead of throwing.
                logger.Fatal(ex);
                return (false, null);
            }
        }

        ////      LOAD INFO FROM GALLERY    ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiGallery gType, object sourceObject,
            string dataObject, SignProcessInfo signProcInfo)
        {
            // Gallery overload: sends with the Authorization header taken from signProcInfo and
            // hands off to the SignProcessInfo worker, with the enum cast to int so that
            // GetApiPath can cast it back under Api.Gallery.
            return await ProcessWebApi(xApi, (int) gType, sourceObject, dataObject, true, signProcInfo);
        }

        ////      CHANGE SIGNATURE INFO      ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiSignature sType, object sourceObject,
            string dataObject, SignProcessInfo signProcInfo)
        {
            // Signature overload for DocumentSign calls; it authorizes with signProcInfo's token
            // and shares the SignProcessInfo worker with the gallery overload.
            return await ProcessWebApi(xApi, (int) sType, sourceObject, dataObject, true, signProcInfo);
        }

        ////      AUTHORIZE      ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiAuthorize aType, object sourceObject,
            string dataObject, SignProcessInfo signProcInfo)
        {
            // Authorize overload: bAuthorize is false, so no Authorization header is sent. Paired
            // with Api.Auth, GetRequestContent expects sourceObject to be a List of string pairs
            // for a form-encoded body.
            return await ProcessWebApi(xApi, (int) aType, sourceObject, dataObject, false, signProcInfo);
        }

        /// <summary>
        /// Worker for SignProcessInfo calls. Unlike the other workers, it reads the response body
        /// only on success. On a non-success status it returns the caller's own dataObject, so
        /// callers get no server error text from this path.
        /// </summary>
        private async Task<(bool, string)> ProcessWebApi(
            Api xApi, int type, object sourceObject, string dataObject,
            bool bAuthorize, SignProcessInfo signProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                // The client is created before the URL lookup, so an early return from GetApiInfo
                // still goes through the using block and disposes the client and handler.
                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    // GetApiInfo fills both apiAddress and reqMethod; a false result means an
                    // unknown Api value, a None or unknown sub-type, or an exception during
                    // lookup.
                    if (!GetApiInfo(xApi, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xApi}/{type}");
                        return (false, dataObject);
                    }

                    // new Uri throws for a relative or malformed address, which the outer catch
                    // turns into (false, dataObject). The request below is given the full absolute
                    // address, so BaseAddress does not change where it goes.
                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // Only authorized overloads set bAuthorize; the token type becomes the
                        // scheme and the token the parameter, for example "Bearer" plus the token
                        // string.
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                signProcInfo.AuthTokenType,
                                signProcInfo.AuthToken);
                        }

                        // Builds the body from sourceObject according to xApi. A null or wrongly
                        // typed sourceObject for Api.Auth, or an Api value with no content rule,
                        // stops the call before anything is sent.
                        if (!GetRequestContent(xApi, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xApi}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        // SendAsync returns for any HTTP status; only transport failures throw,
                        // and those are caught below.
                        var response = await httpClient.SendAsync(req);
                        if (response.IsSuccessStatusCode)
                        {
                            // On success the flag depends on the caller's dataObject, not on the
                            // body. Every caller in this class passes a non-null dataStr, so the
                            // flag is true after any 2xx response.
                            var flag = dataObject != null;
                            var responseJsonStr = await response.Content.ReadAsStringAsync();
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebApi {xApi}/{type} returned status {(int) response.StatusCode}");
                        // The returned string here is the caller's original dataObject, because
                        // this worker did not read the body on the failure path.
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in lookup, content building or transport ends the call as (false,
                // dataObject) after a Fatal log entry.
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        ////      Prescription     ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiPrescription pType, object sourceObject,
            string dataObject, PrescriptionProcessInfo prescriptionProcInfo)
        {
            // Prescription overload; it sends the Authorization header from prescriptionProcInfo
            // and routes to the PrescriptionSign controller through the int-cast sub-type.
            return await ProcessWebApi(xApi, (int) pType, sourceObject, dataObject, true, prescriptionProcInfo);
        }

        ////      AUTHORIZE      ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiAuthorize aType, object sourceObject,
            string dataObject, PrescriptionProcessInfo prescriptionProcInfo)
        {
            // Unauthorized counterpart for prescription flows; it selects the same worker by the
            // PrescriptionProcessInfo parameter type and sends no Authorization header.
            return await ProcessWebApi(xApi, (int) aType, sourceObject, dataObject, false, prescriptionProcInfo);
        }

        /// <summary>
        /// Worker for PrescriptionProcessInfo calls. It matches the signature worker except that it
        /// reads the body on every status and returns it, so failures carry the server's reply to
        /// GetNetworkExceptionMessage.
        /// </summary>
        private async Task<(bool, string)> ProcessWebApi(
            Api xApi, int type, object sourceObject, string dataObject,
            bool bAuthorize, PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (!GetApiInfo(xApi, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xApi}/{type}");
                        return (false, dataObject);
                    }

                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                prescriptionProcInfo.AuthTokenType,
                                prescriptionProcInfo.AuthToken);
                        }

                        if (!GetRequestContent(xApi, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xApi}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        var response = await httpClient.SendAsync(req);
                        // The body is read before the status check so that an error reply, such as
                        // a JSON object with an ExceptionMessage property, can reach the caller on
                        // the failure path.
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        // Overwriting dataObject with the body makes the success flag below depend
                        // on the body being non-null, and makes the failure return carry the body
                        // instead of the caller's value.
                        dataObject = responseJsonStr;
                        if (response.IsSuccessStatusCode)
                        {
                            var flag = dataObject != null;
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebApi {xApi}/{type} returned status {(int) response.StatusCode}");
                        // Logs the numeric status, then returns false with the server's body so
                        // that the caller can show its error message.
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        ////      Epoukaz     ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiEpoukaz pType, object sourceObject,
            string dataObject, EpoukazProcessInfo epoukazProcInfo)
        {
            // Epoukaz overload; it authorizes with epoukazProcInfo's token and routes to the
            // EpoukazSign controller.
            return await ProcessWebApi(xApi, (int) pType, sourceObject, dataObject, true, epoukazProcInfo);
        }

        /// <summary>
        /// Unauthorized Epoukaz overload; it sends without an Authorization header through the
        /// EpoukazProcessInfo worker.
        /// </summary>
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiAuthorize aType, object sourceObject,
            string dataObject, EpoukazProcessInfo epoukazProcInfo)
        {
            return await ProcessWebApi(xApi, (int) aType, sourceObject, dataObject, false, epoukazProcInfo);
        }

        /// <summary>
        /// Worker for EpoukazProcessInfo calls, with the same steps as the prescription worker,
        /// including returning the response body on both success and failure.
        /// </summary>
        private async Task<(bool, string)> ProcessWebApi(
            Api xApi, int type, object sourceObject, string dataObject,
            bool bAuthorize, EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (!GetApiInfo(xApi, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xApi}/{type}");
                        return (false, dataObject);
                    }

                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                epoukazProcInfo.AuthTokenType,
                                epoukazProcInfo.AuthToken);
                        }

                        if (!GetRequestContent(xApi, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xApi}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        var response = await httpClient.SendAsync(req);
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        // Replacing dataObject with the body means a failed status returns the
                        // server's reply, which callers parse for an ExceptionMessage.
                        dataObject = responseJsonStr;
                        if (response.IsSuccessStatusCode)
                        {
                            var flag = dataObject != null;
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebApi {xApi}/{type} returned status {(int) response.StatusCode}");
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiPaymentTerminal pType, object sourceObject,
            string dataObject, PaymentProcessInfo paymentProcInfo)
        {
            // Payment terminal overload; it authorizes with paymentProcInfo's token and routes to
            // the PaymentTerminal controller, whose only sub-type here is UpdateRequest.
            return await ProcessWebApi(xApi, (int) pType, sourceObject, dataObject, true, paymentProcInfo);
        }

        ////      AUTHORIZE      ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiAuthorize aType, object sourceObject,
            string dataObject, PaymentProcessInfo paymentProcInfo)
        {
            // Unauthorized PaymentProcessInfo overload; no Authorization header is added by the
            // worker.
            return await ProcessWebApi(xApi, (int) aType, sourceObject, dataObject, false, paymentProcInfo);
        }

        /// <summary>
        /// Worker for PaymentProcessInfo calls; it follows the prescription worker step for step
        /// and returns the body on both success and failure.
        /// </summary>
        private async Task<(bool, string)> ProcessWebApi(
            Api xApi, int type, object sourceObject, string dataObject,
            bool bAuthorize, PaymentProcessInfo paymentProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (!GetApiInfo(xApi, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xApi}/{type}");
                        return (false, dataObject);
                    }

                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                paymentProcInfo.AuthTokenType,
                                paymentProcInfo.AuthToken);
                        }

                        if (!GetRequestContent(xApi, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xApi}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        var response = await httpClient.SendAsync(req);
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        // The body stands in for dataObject, so on success the flag is true
                        // whenever the body is non-null and on failure the caller receives the
                        // error reply.
                        dataObject = responseJsonStr;
                        if (response.IsSuccessStatusCode)
                        {
                            var flag = dataObject != null;
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebApi {xApi}/{type} returned status {(int) response.StatusCode}");
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        /// <summary>
        /// CSSZ ePodani
        /// </summary>
        internal async Task<(bool, string)> ProcessWebAPICssz(
            Api xAPI, APICSSZePodani pType, object sourceObject,
            string dataObject, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            // Routes to the differently cased ProcessWebAPI worker; only the
            // CSSZePodaniProcessInfo parameter separates these overloads from the other workers.
            return await ProcessWebAPI(xAPI, (int) pType, sourceObject, dataObject, true, csszepodaniProcInfo);
        }

        ////      AUTHORIZE      ////
        internal async Task<(bool, string)> ProcessWebAPICssz(
            Api xAPI, ApiAuthorize aType, object sourceObject,
            string dataObject, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            // Unauthorized CSSZ overload; it reaches the same worker with bAuthorize false.
            return await ProcessWebAPI(xAPI, (int) aType, sourceObject, dataObject, false, csszepodaniProcInfo);
        }

        /// <summary>
        /// Worker for CSSZePodaniProcessInfo calls; it reads and returns the body on every status
        /// like the prescription worker, with log lines spelled ProcessWebAPI.
        /// </summary>
        private async Task<(bool, string)> ProcessWebAPI(
            Api xAPI, int type, object sourceObject, string dataObject,
            bool bAuthorize, CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (!GetApiInfo(xAPI, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xAPI}/{type}");
                        return (false, dataObject);
                    }

                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                csszepodaniProcInfo.AuthTokenType,
                                csszepodaniProcInfo.AuthToken);
                        }

                        if (!GetRequestContent(xAPI, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xAPI}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        var response = await httpClient.SendAsync(req);
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        // On a failed status the returned string is the server body, which the
                        // CSSZ callers pass to GetNetworkExceptionMessage.
                        dataObject = responseJsonStr;
                        if (response.IsSuccessStatusCode)
                        {
                            var flag = dataObject != null;
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebAPI {xAPI}/{type} returned status {(int) response.StatusCode}");
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, Apipos gType, object sourceObject,
            string dataObject, PosProcessInfo posProcessInfo)
        {
            // POS overload; it authorizes with posProcessInfo's token and routes to the POS
            // controller for UpdateRequest or GetRequestData.
            return await ProcessWebApi(xApi, (int) gType, sourceObject, dataObject, true, posProcessInfo);
        }

        ////      AUTHORIZE      ////
        internal async Task<(bool, string)> ProcessWebApi(
            Api xApi, ApiAuthorize aType, object sourceObject,
            string dataObject, PosProcessInfo paymentProcInfo)
        {
            // Unauthorized PosProcessInfo overload, whose parameter is named like the payment one;
            // no Authorization header is sent.
            return await ProcessWebApi(xApi, (int) aType, sourceObject, dataObject, false, paymentProcInfo);
        }

        /// <summary>
        /// Worker for PosProcessInfo calls; it matches the other body-returning workers, so both
        /// POS callers get the server reply on failure.
        /// </summary>
        private async Task<(bool, string)> ProcessWebApi(
            Api xApi, int type, object sourceObject, string dataObject,
            bool bAuthorize, PosProcessInfo paymentProcInfo)
        {
            try
            {
                string apiAddress = string.Empty;
                string apiPath = string.Empty;
                HttpMethod reqMethod = null;
                HttpContent httpContent = null;

                HttpClientHandler clientHandler = new HttpClientHandler();
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (!GetApiInfo(xApi, type, ref apiAddress, ref reqMethod))
                    {
                        logger.Error($"GetApiInfo failed for {xApi}/{type}");
                        return (false, dataObject);
                    }

                    httpClient.BaseAddress = new Uri(apiAddress);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    using (var req = new HttpRequestMessage(reqMethod, apiAddress))
                    {
                        req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        if (bAuthorize)
                        {
                            req.Headers.Authorization = new AuthenticationHeaderValue(
                                paymentProcInfo.AuthTokenType,
                                paymentProcInfo.AuthToken);
                        }

                        if (!GetRequestContent(xApi, sourceObject, ref httpContent))
                        {
                            logger.Error($"GetRequestContent failed for {xApi}");
                            return (false, dataObject);
                        }

                        req.Content = httpContent;

                        var response = await httpClient.SendAsync(req);
                        var responseJsonStr = await response.Content.ReadAsStringAsync();

                        // The body replaces dataObject before the status check, so UpdateRequest
                        // and GetRequestData receive the error text on failure and the result JSON
                        // on success.
                        dataObject = responseJsonStr;
                        if (response.IsSuccessStatusCode)
                        {
                            var flag = dataObject != null;
                            return (flag, responseJsonStr);
                        }
                        logger.Error($"ProcessWebApi {xApi}/{type} returned status {(int) response.StatusCode}");
                        return (false, dataObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return (false, dataObject);
            }
        }

        /// <summary>
        /// Chooses the HTTP body by API family: form-encoded pairs for Auth, an empty JSON object
        /// for JsAuth, and the Json.NET serialization of sourceObject for all the controller-based
        /// APIs. It returns false for None or an unknown Api value, or if building the body throws.
        /// </summary>
        private bool GetRequestContent(Api xApi, object sourceObject, ref HttpContent httpContent)
        {
            try
            {
                // Cleared first so that an early return or a failed branch never leaves a previous
                // content object in the caller's variable.
                httpContent = null;
                switch (xApi)
                {
                    case Api.None:
                    default:
                        logger.Error("GetRequestContent called with Api.None");
                        return false;
                    case Api.Auth:
                        // The direct cast throws InvalidCastException for any other type, which
                        // the catch turns into false. A null sourceObject passes the cast but
                        // makes the FormUrlEncodedContent constructor throw, which is caught the
                        // same way.
                        httpContent = new FormUrlEncodedContent((List<KeyValuePair<string, string>>) sourceObject);
                        break;
                    case Api.JsAuth:
                        // The body is a fixed empty JSON object, so sourceObject is ignored for
                        // this family.
                        httpContent = new StringContent("{}", Encoding.UTF8, "application/json");
                        break;
                    case Api.Gallery:
                    case Api.Signature:
                    case Api.Prescription:
                    case Api.Epoukaz:
                    case Api.PaymentTerminal:
                    case Api.Pos:
                    case Api.CSSZePodani:
                        // Serializes the request object as it stands. A null sourceObject
                        // serializes to the JSON literal null and is still sent.
                        var iHttp = JsonConvert.SerializeObject(sourceObject);
                        httpContent = new StringContent(iHttp, Encoding.UTF8, "application/json");
                        break;
                }
                // Every branch that breaks has assigned content, so this returns true for all
                // recognised API families unless an exception was thrown.
                return httpContent != null;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps an API family and its int-cast sub-type to a controller name, a path and an HTTP
        /// verb. Auth and JsAuth have no controller and ignore type. Every other family switches on
        /// its own enum and returns false for None or any value not listed.
        /// </summary>
        private bool GetApiPath(Api xApi, int type, ref string apiController, ref string apiPath, ref HttpMethod reqMethod)
        {
            try
            {
                switch (xApi)
                {
                    case Api.None:
                    default:
                        logger.Error("GetApiPath called with Api.None");
                        return false;
                    case Api.Auth:
                        apiController = string.Empty;
                        apiPath = "token";
                        reqMethod = HttpMethod.Post;
                        // apiPath was just assigned a non-empty literal, so this returns true; the
                        // final check below is skipped because it would reject the empty
                        // controller.
                        return !string.IsNullOrEmpty(apiPath);
                    case Api.JsAuth:
                        apiController = string.Empty;
                        apiPath = "api/JsAuth";
                        reqMethod = HttpMethod.Post;
                        return !string.IsNullOrEmpty(apiPath);
                    case Api.Gallery:
                        apiController = "Gallery";
                        // The int is cast back to the family's enum, so a caller that pairs the
                        // wrong enum with xApi gets whatever member shares that numeric value, or
                        // the default branch if none does.
                        switch ((ApiGallery) type)
                        {
                            case ApiGallery.None:
                            default:
                                logger.Error("ApiGallery.None passed to GetApiPath");
                                return false;
                            case ApiGallery.Upload:
                                apiPath = "Upload";
                                reqMethod = HttpMethod.Put;
                                break;
                            case ApiGallery.AddSystemTag:
                                apiPath = "FileSystemTag";
                                reqMethod = HttpMethod.Put;
                                break;
                            case ApiGallery.UploadSignedDocument:
                                apiPath = "UploadSignedDocument";
                                reqMethod = HttpMethod.Put;
                                break;
                        }
                        break;
                    case Api.Signature:
                        apiController = "DocumentSign";
                        switch ((ApiSignature) type)
                        {
                            case ApiSignature.None:
                            default:
                                logger.Error("ApiSignature.None passed to GetApiPath");
                                return false;
                            case ApiSignature.InitRequest:
                                apiPath = "GetRequests";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiSignature.ReadData:
                                apiPath = "PDFBytes";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiSignature.DocumentInfo:
                                apiPath = "DocInfo";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiSignature.SetRequestState:
                                apiPath = "SetRequestState";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiSignature.SaveSettings:
                                apiPath = "SaveSettings";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                    case Api.Prescription:
                        apiController = "PrescriptionSign";
                        switch ((ApiPrescription) type)
                        {
                            case ApiPrescription.None:
                            default:
                                logger.Error("ApiPrescription.None passed to GetApiPath");
                                return false;
                            case ApiPrescription.ReadData:
                                apiPath = "ReadData";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiPrescription.UpdateRequest:
                                apiPath = "UpdateRequest";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiPrescription.SaveSettings:
                                apiPath = "SaveSettings";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                    case Api.Epoukaz:
                        apiController = "EpoukazSign";
                        switch ((ApiEpoukaz) type)
                        {
                            case ApiEpoukaz.None:
                            default:
                                logger.Error("ApiEpoukaz.None passed to GetApiPath");
                                return false;
                            case ApiEpoukaz.ReadData:
                                apiPath = "ReadData";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiEpoukaz.UpdateRequest:
                                apiPath = "UpdateRequest";
                                reqMethod = HttpMethod.Post;
                                break;
                            case ApiEpoukaz.SaveSettings:
                                apiPath = "SaveSettings";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                    case Api.PaymentTerminal:
                        apiController = "PaymentTerminal";
                        switch ((ApiPaymentTerminal) type)
                        {
                            case ApiPaymentTerminal.None:
                            default:
                                logger.Error("ApiPaymentTerminal.None passed to GetApiPath");
                                return false;
                            case ApiPaymentTerminal.UpdateRequest:
                                apiPath = "UpdateRequest";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                    case Api.Pos:
                        apiController = "POS";
                        switch ((Apipos) type)
                        {
                            case Apipos.None:
                            default:
                                logger.Error("Apipos.None passed to GetApiPath");
                                return false;
                            case Apipos.UpdateRequest:
                                apiPath = "UpdateRequest";
                                reqMethod = HttpMethod.Post;
                                break;

                            case Apipos.GetRequestData:
                                apiPath = "GetRequestData";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                    case Api.CSSZePodani:
                        apiController = "CSSZePodaniSign";
                        switch ((APICSSZePodani) type)
                        {
                            case APICSSZePodani.None:
                            default:
                                logger.Error("APICSSZePodani.None passed to GetApiPath");
                                return false;
                            case APICSSZePodani.ReadData:
                                apiPath = "ReadData";
                                reqMethod = HttpMethod.Post;
                                break;
                            case APICSSZePodani.UpdateRequest:
                                apiPath = "UpdateRequest";
                                reqMethod = HttpMethod.Post;
                                break;
                            case APICSSZePodani.SaveSettings:
                                apiPath = "SaveSettings";
                                reqMethod = HttpMethod.Post;
                                break;
                        }
                        break;
                }
                // Both parts must be non-empty. Every listed sub-type sets both, so this only
                // fails if a branch were reached without setting apiPath.
                return !string.IsNullOrEmpty(apiController) && !string.IsNullOrEmpty(apiPath);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the absolute URL and verb from MainForm.param.MainServer plus the path that
        /// GetApiPath returns. Auth and JsAuth append the path directly, while the other families
        /// use the form MainServer + "API/" + controller + "/" + path, for example MainServer +
        /// "API/Gallery/Upload".
        /// </summary>
        private bool GetApiInfo(Api xApi, int type, ref string apiAddress, ref HttpMethod reqMethod)
        {
            try
            {
                var apiController = string.Empty;
                var apiPath = string.Empty;
                switch (xApi)
                {
                    case Api.None:
                    default:
                        logger.Error("GetApiInfo called with Api.None");
                        return false;
                    case Api.Auth:
                    case Api.JsAuth:
                        // Path lookup failures propagate as false without changing apiAddress, so
                        // the caller's variable keeps its previous value.
                        if (!GetApiPath(xApi, type, ref apiController, ref apiPath, ref reqMethod))
                            return false;
                        // No separator is inserted, so MainServer has to end with a slash to
                        // produce MainServer/token or MainServer/api/JsAuth.
                        apiAddress = MainForm.param.MainServer + apiPath;
                        break;
                    case Api.Gallery:
                    case Api.Signature:
                    case Api.Prescription:
                    case Api.Epoukaz:
                    case Api.PaymentTerminal:
                    case Api.Pos:
                    case Api.CSSZePodani:
                        if (!GetApiPath(xApi, type, ref apiController, ref apiPath, ref reqMethod))
                            return false;
                        // The "API" segment is a literal in the interpolation, so every controller
                        // URL has the same prefix under MainServer.
                        apiAddress = $"{MainForm.param.MainServer}{"API"}/{apiController}/{apiPath}";
                        break;
                }
                // Reached only after a family branch succeeded, because the None and default
                // branches return false first.
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Fetches the signature requests for signProcInfo.Id and replaces the contents of the
        /// caller's list with them. The caller owns sList, and it is cleared only after the call
        /// succeeds, so a failed request leaves its old contents in place.
        /// </summary>
        internal async Task<bool> GetSignatureIdList(SignProcessInfo signProcInfo, List<SignatureRequest> sList)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new GetRequestsRequest(signProcInfo.Id);

                // Goes through the signature worker, which returns the caller's dataStr on
                // failure, so no server error text comes back from this call.
                var (success, responseStr) = await ProcessWebApi(Api.Signature, ApiSignature.InitRequest, reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    // The message is parsed from dataStr, which still holds the value passed in.
                    // Text that is not a JSON object makes GetNetworkExceptionMessage fall back to
                    // an empty string.
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(dataStr));
                    logger.Error("InitRequest failed in GetSignatureIdList.");
                    return false;
                }

                dataStr = responseStr;
                // A JSON null reply deserializes to null, which leaves the list cleared and empty;
                // malformed JSON throws and is logged through IoFunc, leaving the list as it was.
                var deserialized = JsonConvert.DeserializeObject<List<SignatureRequest>>(dataStr);
                sList.Clear();
                if (deserialized != null)
                    sList.AddRange(deserialized);

                // A list count is never negative, so once the request and parse succeed this
                // returns true, including when the server sends an empty array.
                return sList.Count >= 0;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("GetSignatureIDList", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves signature settings through the CSSZ controller's SaveSettings path. Success
        /// depends only on the transport result and status; the reply body is not inspected.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(CSSZePodaniProcessInfo csszepodaniProcInfo, SignatureSettings signSettings)
        {
            try
            {
                var dataStr = string.Empty;

                var (success, responseStr) = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.SaveSettings, signSettings, dataStr, csszepodaniProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("SaveSettings failed (CSSZ).");
                    return false;
                }

                dataStr = responseStr;
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Downloads a document's PDF bytes. The server replies with a JSON string holding Base64
        /// text, which is unquoted and then decoded. On failure the caller's data array comes back
        /// unchanged.
        /// </summary>
        internal async Task<(bool, byte[])> ReadData(Guid idOwner, Guid idDocument, SignProcessInfo signProcInfo, byte[] data)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new PdfBytesRequest(idOwner, idDocument);

                var (success, responseStr) = await ProcessWebApi(Api.Signature, ApiSignature.ReadData, reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("ReadData failed (Signature API).");
                    return (false, data);
                }

                // DeserializeObject<string> removes the JSON quoting. A JSON null gives a null
                // string, and the Length access then throws into the catch, which returns (false,
                // data).
                dataStr = JsonConvert.DeserializeObject<string>(responseStr);
                // Invalid Base64 throws FormatException and lands in the catch; an empty Base64
                // string decodes to an empty array with a false status.
                return (dataStr.Length > 0, System.Convert.FromBase64String(dataStr));
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", ex.Message);
                return (false, data);
            }
        }

        /// <summary>
        /// Reads a CSSZ ePodani request by csszepodaniProcInfo.Id and copies four fields from the
        /// reply into the object the caller supplied, so the result is returned through that
        /// object.
        /// </summary>
        internal async Task<bool> ReadData(CSSZePodaniProcessInfo csszepodaniProcInfo, CSSZePodaniReadDataResponse csszepodaniResponseItem)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new CSSZePodaniReadDataRequest(csszepodaniProcInfo.Id);

                var (success, responseStr) = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.ReadData, reqItem, dataStr, csszepodaniProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("ReadData failed (CSSZ).");
                    return false;
                }

                dataStr = responseStr;
                var responseItem = JsonConvert.DeserializeObject<CSSZePodaniReadDataResponse>(dataStr);
                if (responseItem == null)
                {
                    logger.Error("CSSZ ReadData response deserialization returned null.");
                    return false;
                }

                // Fields are copied into the caller's instance one by one rather than by replacing
                // the reference, which is why the caller must pass a non-null object.
                csszepodaniResponseItem.created = responseItem.created;
                csszepodaniResponseItem.idOwner = responseItem.idOwner;
                csszepodaniResponseItem.idRequest = responseItem.idRequest;
                csszepodaniResponseItem.nempriBase64 = responseItem.nempriBase64;

                // The fields are already copied when this runs, so a false result can still leave
                // created, idOwner and idRequest filled in while nempriBase64 is empty.
                return !string.IsNullOrEmpty(csszepodaniResponseItem.nempriBase64);
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Uploads signed PDF bytes to the gallery and returns the new file's Guid. It first
        /// fetches document info to get the creation date and data type, so it makes two authorized
        /// round trips, and the upload is skipped if the first one fails.
        /// </summary>
        internal async Task<(bool, Guid)> SaveData(Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            try
            {
                var dataStr = string.Empty;

                // Rejects an empty array before any network call. A null array throws here instead
                // and is caught as a failure that returns the caller's idFile.
                if (data.Length == 0)
                {
                    logger.Error("SaveData called with empty data.");
                    return (false, idFile);
                }

                var docInfo = new DocumentInfo();
                // The DocumentInfo instance is filled in place by GetDocumentInfo; a false result
                // has already shown the server error in the dialog.
                if (!await GetDocumentInfo(idOwner, idDocument, docInfo, signProcInfo))
                {
                    logger.Error("GetDocumentInfo failed in SaveData.");
                    return (false, idFile);
                }

                // SignedFileName is used as a composite format string with DateCreated passed as
                // both {0} and {1}, so a pattern can place the date twice in different formats. A
                // null or malformed pattern throws into the catch.
                var fileName = string.Format(signProcInfo.SignedFileName,
                                               docInfo.DateCreated, docInfo.DateCreated) ?? "";

                // The content type is fixed to PDF and LockReport is passed through from
                // signProcInfo; the upload body is this object serialized by GetRequestContent.
                var reqItem = new UploadRequest(idOwner, idMaster, docInfo.DataType, fileName,
                                                  "application/pdf", data, signProcInfo.LockReport);

                var (success, responseStr) = await ProcessWebApi(Api.Gallery, ApiGallery.Upload, reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("Gallery Upload failed.");
                    return (false, idFile);
                }

                // The reply is a JSON-encoded Guid; text that is not a valid Guid throws into the
                // catch, which returns (false, idFile).
                var deserialized = JsonConvert.DeserializeObject<Guid>(responseStr);
                return (true, deserialized);
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveData", ex.Message);
                return (false, idFile);
            }
        }

        /// <summary>
        /// Like SaveData, but it uploads through the UploadSignedDocument path with company,
        /// request, connection and document ids and a fixed SUCCESS state, and returns the Guid the
        /// server assigns.
        /// </summary>
        internal async Task<(bool, Guid)> SaveContractData(Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] data, Guid idFile)
        {
            try
            {
                var dataStr = string.Empty;
                if (data.Length == 0)
                {
                    logger.Error("SaveContractData called with empty data.");
                    return (false, idFile);
                }

                var docInfo = new DocumentInfo();
                if (!await GetDocumentInfo(idOwner, idDocument, docInfo, signProcInfo))
                {
                    logger.Error("GetDocumentInfo failed in SaveContractData.");
                    return (false, idFile);
                }

                var fileName = string.Format(signProcInfo.SignedFileName,
                                               docInfo.DateCreated, docInfo.DateCreated) ?? "";

                // The parameter order follows the UploadSignedDocumentRequest constructor: the ids
                // come first, then the status text, document ids, data type, file name, MIME type,
                // bytes and lock flag.
                var reqItem = new UploadSignedDocumentRequest(idOwner, idCompany, idRequest, signProcInfo.IdConnection, "SUCCESS",
                                                                idDocument, idMaster, docInfo.DataType, fileName,
                                                                "application/pdf", data, signProcInfo.LockReport);

                var (success, responseStr) = await ProcessWebApi(Api.Gallery, ApiGallery.UploadSignedDocument,
                                                                   reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("UploadSignedDocument failed.");
                    return (false, idFile);
                }

                // idFile is a value parameter, so assigning it here changes only the local copy;
                // the caller receives the Guid through the second tuple item, which parses the
                // same text again.
                idFile = JsonConvert.DeserializeObject<Guid>(responseStr);
                return (true, JsonConvert.DeserializeObject<Guid>(responseStr));
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveData", ex.Message);
                return (false, idFile);
            }
        }

        /// <summary>
        /// Requests DocInfo for a document and copies DateCreated and DataType into the caller's
        /// docInfo. It returns false if the request fails or the reply is a JSON null.
        /// </summary>
        internal async Task<bool> GetDocumentInfo(Guid idOwner, Guid idDocument, DocumentInfo docInfo, SignProcessInfo signProcInfo)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new DocInfoRequest(idOwner, idDocument);

                var (success, responseStr) = await ProcessWebApi(Api.Signature, ApiSignature.DocumentInfo, reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("DocumentInfo failed.");
                    return false;
                }

                dataStr = responseStr;
                var deserialized = JsonConvert.DeserializeObject<DocumentInfo>(dataStr);
                if (deserialized == null)
                {
                    logger.Error("DocumentInfo deserialization returned null.");
                    return false;
                }

                // Only these two properties are copied; any other members of the caller's
                // DocumentInfo keep their prior values.
                docInfo.DateCreated = deserialized.DateCreated;
                docInfo.DataType = deserialized.DataType;
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("GetDocumentInfo", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends a new state for a signature request and returns the server's boolean answer. The
        /// state enum is converted to its wire string by ExFunc before it is sent.
        /// </summary>
        internal async Task<bool> SetRequestState(Guid idRequest, SignProcessInfo signProcInfo, RequestState reqState)
        {
            try
            {
                var dataStr = string.Empty;
                // The connection id comes from signProcInfo, so a caller must have it set before
                // changing a request's state.
                var reqItem = new SetRequestStateRequest(idRequest,
                                                           _mainForm.ExFunc.GetRequestStateString(reqState),
                                                           signProcInfo.IdConnection);

                var (success, responseStr) = await ProcessWebApi(Api.Signature, ApiSignature.SetRequestState,
                                                                   reqItem, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("SetRequestState failed.");
                    return false;
                }

                // Convert.ToBoolean accepts "true" or "false" in any letter case. Any other text
                // throws FormatException and ends in the catch, which logs under the CloseRequest
                // label and returns false.
                var deserialized = System.Convert.ToBoolean(responseStr);
                if (!deserialized)
                    logger.Error("SetRequestState returned false.");
                return deserialized;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("CloseRequest", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds each tag code to one file with a separate PUT per tag, in array order. It stops at
        /// the first failure, so tags before that point stay applied on the server; an empty array
        /// returns true without any request.
        /// </summary>
        internal async Task<bool> AddTag(Guid idFile, string[] tagCodeList, SignProcessInfo signProcInfo)
        {
            try
            {
                // The requests are awaited one at a time, so the tags are added in the order they
                // appear in the array.
                for (var index = 0; index < tagCodeList.Length; index++)
                {
                    var reqItem = new PutFileSystemTagRequest(idFile, tagCodeList[index]);
                    var dataStr = string.Empty;
                    var (success, responseStr) = await ProcessWebApi(Api.Gallery, ApiGallery.AddSystemTag, reqItem, dataStr, signProcInfo);
                    if (!success)
                    {
                        _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                        logger.Error("AddSystemTag failed for tag " + tagCodeList[index]);
                        return false;
                    }
                    // The server answers each tag with a boolean; a false answer ends the loop
                    // without trying the remaining codes.
                    if (!System.Convert.ToBoolean(responseStr))
                    {
                        logger.Error("AddSystemTag returned false.");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("AddTag", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Pulls the ExceptionMessage property out of a JSON error body for display. Input that is
        /// null, empty, not JSON, or JSON but not an object makes the parse or the cast throw, and
        /// the catch returns an empty string.
        /// </summary>
        internal string GetNetworkExceptionMessage(string dataStr)
        {
            try
            {
                // The untyped DeserializeObject returns a JToken; the cast to JObject fails for
                // arrays and primitives, and the Value call converts the property token to a
                // string.
                return Newtonsoft.Json.Linq.Extensions.Value<string>(
                    ((Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(dataStr))["ExceptionMessage"]);
            }
            catch
            {
                logger.Error("Failed to parse network exception message.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves signature settings through DocumentSign/SaveSettings. Because the signature worker
        /// does not return the body on failure, the dialog text is parsed from the caller's empty
        /// dataStr.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(SignProcessInfo signProcInfo, SignatureSettings signSettings)
        {
            try
            {
                var dataStr = string.Empty;

                var (success, responseStr) = await ProcessWebApi(Api.Signature, ApiSignature.SaveSettings, signSettings, dataStr, signProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("SaveSignatureSettings failed (Signature).");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves signature settings through the PrescriptionSign controller; the prescription
        /// worker returns the error body, so a failure can show the server's ExceptionMessage.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(PrescriptionProcessInfo prescriptionProcInfo, SignatureSettings signSettings)
        {
            try
            {
                var dataStr = string.Empty;

                var (success, responseStr) = await ProcessWebApi(Api.Prescription, ApiPrescription.SaveSettings, signSettings, dataStr, prescriptionProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("SaveSignatureSettings failed (Prescription).");
                    return false;
                }

                dataStr = responseStr;
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves signature settings through the EpoukazSign controller, with the same success rule
        /// and error display as the prescription variant.
        /// </summary>
        internal async Task<bool> SaveSignatureSettings(EpoukazProcessInfo epoukazProcInfo, SignatureSettings signSettings)
        {
            try
            {
                var dataStr = string.Empty;

                var (success, responseStr) = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.SaveSettings, signSettings, dataStr, epoukazProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("SaveSignatureSettings failed (Epoukaz).");
                    return false;
                }

                dataStr = responseStr;
                return true;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("SaveSignatureSettings", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads a prescription request by prescriptionProcInfo.Id and copies its fields into the
        /// caller's response object. The result is true only when SourceXml came back non-empty.
        /// </summary>
        internal async Task<bool> ReadData(PrescriptionProcessInfo prescriptionProcInfo, PrescriptionReadDataResponse prescriptionResponseItem)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new PrescriptionReadDataRequest(prescriptionProcInfo.Id);

                var (success, responseStr) = await ProcessWebApi(Api.Prescription, ApiPrescription.ReadData, reqItem, dataStr, prescriptionProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("ReadData failed (Prescription).");
                    return false;
                }

                dataStr = responseStr;
                var responseItem = JsonConvert.DeserializeObject<PrescriptionReadDataResponse>(dataStr);
                if (responseItem == null)
                {
                    logger.Error("Prescription ReadData deserialization returned null.");
                    return false;
                }

                // The five fields are copied onto the caller's object before the SourceXml check,
                // so they are filled in even when the method then returns false.
                prescriptionResponseItem.Created = responseItem.Created;
                prescriptionResponseItem.SourceXml = responseItem.SourceXml;
                prescriptionResponseItem.IdMedicalPrescription = responseItem.IdMedicalPrescription;
                prescriptionResponseItem.IdRequest = responseItem.IdRequest;
                prescriptionResponseItem.IdOwner = responseItem.IdOwner;
                // An empty or missing SourceXml counts as failure even though the HTTP call
                // succeeded.
                return !string.IsNullOrEmpty(prescriptionResponseItem.SourceXml);
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads an Epoukaz request by epoukazProcInfo.Id into the caller's
        /// EpoukazReadDataResponse, using the same field set, including IdMedicalPrescription, and
        /// the same SourceXml rule as the prescription reader.
        /// </summary>
        internal async Task<bool> ReadData(EpoukazProcessInfo epoukazProcInfo, EpoukazReadDataResponse epoukazResponseItem)
        {
            try
            {
                var dataStr = string.Empty;
                var reqItem = new EpoukazReadDataRequest(epoukazProcInfo.Id);

                var (success, responseStr) = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.ReadData, reqItem, dataStr, epoukazProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("ReadData failed (Epoukaz).");
                    return false;
                }

                dataStr = responseStr;
                var responseItem = JsonConvert.DeserializeObject<EpoukazReadDataResponse>(dataStr);
                if (responseItem == null)
                {
                    logger.Error("Epoukaz ReadData deserialization returned null.");
                    return false;
                }

                epoukazResponseItem.Created = responseItem.Created;
                epoukazResponseItem.SourceXml = responseItem.SourceXml;
                epoukazResponseItem.IdMedicalPrescription = responseItem.IdMedicalPrescription;
                epoukazResponseItem.IdRequest = responseItem.IdRequest;
                epoukazResponseItem.IdOwner = responseItem.IdOwner;
                return !string.IsNullOrEmpty(epoukazResponseItem.SourceXml);
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("ReadData", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Pushes a payment terminal update and fills Status and Timeout on the caller's response
        /// object. It fills in the request's TerminalType, IdRequest and IdConnection from
        /// paymentProcInfo first, so the caller's request object is changed in place.
        /// </summary>
        internal async Task<bool> UpdateRequest(PaymentProcessInfo paymentProcInfo,
                                                UpdatePaymentTerminalRequest paymentTerminalRequestItem,
                                                UpdatePaymentTerminalResponse paymentTerminalResponseItem)
        {
            try
            {
                var dataStr = string.Empty;
                paymentTerminalRequestItem.TerminalType = paymentProcInfo.TerminalTypeStr;
                // .Value throws InvalidOperationException when IdRequest is null; the catch writes
                // the message to the console and the log file and returns false.
                paymentTerminalRequestItem.IdRequest = paymentProcInfo.IdRequest.Value;
                // Both branches of this conditional give the same value, so IdConnection is copied
                // as it stands, with null remaining null.
                paymentTerminalRequestItem.IdConnection = paymentProcInfo.IdConnection == null
                    ? null
                    : paymentProcInfo.IdConnection;

                var (success, responseStr) = await ProcessWebApi(Api.PaymentTerminal, ApiPaymentTerminal.UpdateRequest,
                                                                   paymentTerminalRequestItem, dataStr, paymentProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("PaymentTerminal UpdateRequest failed.");
                    return false;
                }

                dataStr = responseStr;
                // ExFunc.CheckResponseData gets the caller's response object and the raw reply,
                // and a false result stops the method before the reply is deserialized.
                if (!_mainForm.ExFunc.CheckResponseData(paymentTerminalResponseItem, dataStr))
                {
                    logger.Error("CheckResponseData returned false for PaymentTerminal UpdateRequest.");
                    return false;
                }

                var responseItem = JsonConvert.DeserializeObject<UpdatePaymentTerminalResponse>(dataStr);
                if (responseItem == null)
                {
                    logger.Error("UpdatePaymentTerminalResponse deserialization returned null.");
                    return false;
                }

                paymentTerminalResponseItem.Status = responseItem.Status;
                paymentTerminalResponseItem.Timeout = responseItem.Timeout;
                // Only an explicit true counts as success; a null Status and a false Status both
                // return false, after Status and Timeout have been copied.
                var status = paymentTerminalResponseItem.Status.HasValue && paymentTerminalResponseItem.Status.Value;
                if (!status)
                    logger.Error($"PaymentTerminal UpdateRequest status is false.");
                return status;
            }
            catch (Exception ex)
            {
                // This catch also writes to the console as well as to the log file, unlike the
                // other update methods.
                System.Console.WriteLine("UpdateRequest: {0}", ex.Message);
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends a prescription update and returns the server's boolean reply, parsed with
        /// Convert.ToBoolean; text other than true or false throws and is reported as false.
        /// </summary>
        internal async Task<bool> UpdateRequest(PrescriptionProcessInfo prescriptionProcInfo,
                                                UpdatePrescriptionRequest prescriptionRequestItem)
        {
            try
            {
                var dataStr = string.Empty;
                var (success, responseStr) = await ProcessWebApi(Api.Prescription, ApiPrescription.UpdateRequest,
                                                                   prescriptionRequestItem, dataStr, prescriptionProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("Prescription UpdateRequest failed.");
                    return false;
                }

                dataStr = responseStr;
                // The body must be a bare "true" or "false" in any letter case; a JSON object
                // reply would throw into the catch.
                var result = System.Convert.ToBoolean(dataStr);
                if (!result)
                    logger.Error("Prescription UpdateRequest returned false.");
                return result;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Epoukaz counterpart of the prescription update, with the same boolean reply rule and
        /// failure handling.
        /// </summary>
        internal async Task<bool> UpdateRequest(EpoukazProcessInfo epoukazProcInfo,
                                                UpdateEpoukazRequest epoukazRequestItem)
        {
            try
            {
                var dataStr = string.Empty;
                var (success, responseStr) = await ProcessWebApi(Api.Epoukaz, ApiEpoukaz.UpdateRequest,
                                                                   epoukazRequestItem, dataStr, epoukazProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("Epoukaz UpdateRequest failed.");
                    return false;
                }

                dataStr = responseStr;
                var result = System.Convert.ToBoolean(dataStr);
                if (!result)
                    logger.Error("Epoukaz UpdateRequest returned false.");
                return result;
            }
            catch (Exception ex)
            {
                _mainForm.IoFunc.WriteLogFile("UpdateRequest", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// POS update; it fills TerminalType, IdRequest and IdConnection on the caller's request,
        /// sends it to POS/UpdateRequest, and copies Status and Timeout into the caller's
        /// UpdatePosResponse. The result is true only for an explicit true status.
        /// </summary>
        internal async Task<bool> UpdateRequest(PosProcessInfo posProcessInfo, UpdatePosRequest updatePosRequestItem, UpdatePosResponse paymentTerminalResponseItem)
        {
            try
            {
                var dataStr = string.Empty;
                updatePosRequestItem.TerminalType = posProcessInfo.TerminalTypeStr;
                updatePosRequestItem.IdRequest = posProcessInfo.IdRequest.Value;
                // A blank or whitespace-only connection id is sent as null instead of as the blank
                // text.
                updatePosRequestItem.IdConnection = string.IsNullOrWhiteSpace(posProcessInfo.IdConnection)
                    ? null
                    : posProcessInfo.IdConnection;
                var (success, responseStr) = await ProcessWebApi(Api.Pos, Apipos.UpdateRequest, updatePosRequestItem, dataStr, posProcessInfo);
                // The reply is taken before the success check, so the failure dialog can parse the
                // server's error body returned by the POS worker.
                dataStr = responseStr;
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(dataStr));
                    logger.Error("POS UpdateRequest failed.");
                    return false;
                }

                if (!_mainForm.ExFunc.CheckResponseData(paymentTerminalResponseItem, dataStr))
                {
                    logger.Error("CheckResponseData returned false for POS UpdateRequest.");
                    return false;
                }

                var responseItem = JsonConvert.DeserializeObject<UpdatePosResponse>(dataStr);
                if (responseItem == null)
                {
                    logger.Error("UpdatePosResponse deserialization returned null.");
                    return false;
                }

                paymentTerminalResponseItem.Status = responseItem.Status;
                paymentTerminalResponseItem.Timeout = responseItem.Timeout;
                var status = paymentTerminalResponseItem.Status.HasValue && paymentTerminalResponseItem.Status.Value;

                if (!status)
                    logger.Error("POS UpdateRequest status is false.");

                return status;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "POS UpdateRequest failed");
                return false;
            }
        }

        /// <summary>
        /// Sends a CSSZ ePodani update and returns the server's boolean reply. Errors go only to
        /// NLog here, not to the IoFunc log file.
        /// </summary>
        internal async Task<bool> UpdateRequest(CSSZePodaniProcessInfo csszepodaniProcInfo, UpdateCSSZePodaniRequest csszeopdaniRequestItem)
        {
            try
            {
                var dataStr = string.Empty;
                var (success, responseStr) = await ProcessWebAPICssz(Api.CSSZePodani, APICSSZePodani.UpdateRequest, csszeopdaniRequestItem, dataStr, csszepodaniProcInfo);
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("CSSZ UpdateRequest failed.");
                    return false;
                }

                dataStr = responseStr;
                var result = System.Convert.ToBoolean(dataStr);
                if (!result)
                    logger.Error("CSSZ UpdateRequest returned false.");
                return result;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CSSZ UpdateRequest failed");
                return false;
            }
        }


        /// <summary>
        /// Requests POS command data for a request and invoice and copies Commands, IdInvoice and
        /// IdRequest into the caller's response object. Unlike UpdateRequest, success does not
        /// depend on any status field in the reply.
        /// </summary>
        internal async Task<bool> GetRequestData(PosProcessInfo posProcessInfo, GetRequestDataRequest getRequestDataRequestItem, GetRequestDataResponse getRequestDataResponseItem)
        {
            try
            {
                var responseStr = string.Empty;
                // IdRequest must have a value, or .Value throws and the catch returns false;
                // IdInvoice is copied as it is.
                getRequestDataRequestItem.IdRequest = posProcessInfo.IdRequest.Value;
                getRequestDataRequestItem.IdInvoice = posProcessInfo.IdInvoice;
                getRequestDataRequestItem.IdConnection = string.IsNullOrWhiteSpace(posProcessInfo.IdConnection)
                    ? null
                    : posProcessInfo.IdConnection;
                // responseStr is passed in as the dataObject placeholder and then replaced with
                // the worker's returned text, which is the server body on both success and
                // failure.
                var (success, responseStr2) = await ProcessWebApi(Api.Pos, Apipos.GetRequestData, getRequestDataRequestItem, responseStr, posProcessInfo);
                responseStr = responseStr2;
                if (!success)
                {
                    _mainForm.Dlg.SetInfoDlgText(GetNetworkExceptionMessage(responseStr));
                    logger.Error("POS GetRequestData failed.");
                    return false;
                }

                if (!_mainForm.ExFunc.CheckResponseData(getRequestDataResponseItem, responseStr))
                {
                    logger.Error("CheckResponseData returned false for POS GetRequestData.");
                    return false;
                }

                var responseItem = JsonConvert.DeserializeObject<GetRequestDataResponse>(responseStr);
                if (responseItem == null)
                {
                    logger.Error("GetRequestDataResponse deserialization returned null.");
                    return false;
                }

                // The three fields are assigned to the caller's instance, so any other members it
                // already had are left unchanged.
                getRequestDataResponseItem.Commands = responseItem.Commands;
                getRequestDataResponseItem.IdInvoice = responseItem.IdInvoice;
                getRequestDataResponseItem.IdRequest = responseItem.IdRequest;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "POS GetRequestData failed");
                return false;
            }
        }
    }
}
