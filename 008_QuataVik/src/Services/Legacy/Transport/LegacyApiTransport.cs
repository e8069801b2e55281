using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using QuataVik.Legacy;
using LegacyApi = QuataVik.Legacy.Api;

namespace QuataVik.Services.Legacy.Transport;

// The HTTP pieces the legacy request executor is built from: the route of each API call, its body,
// the client, the authorization header, and which failures are retried.

/// <summary>
/// Maps an API and its call type to the address and method: Auth and JsAuth sit under the main
/// server itself ("token", "api/JsAuth"), the others under "API/{controller}/{action}". The main
/// server ends with "/".
/// </summary>
internal sealed class LegacyApiRouteResolver : ILegacyApiRouteResolver
{
    public bool TryResolve(string mainServer, LegacyApi api, int type, out string apiAddress, out HttpMethod httpMethod)
    {
        apiAddress = string.Empty;
        httpMethod = HttpMethod.Post;
        string controller;
        string? action;
        switch (api)
        {
            case LegacyApi.Auth:
                apiAddress = mainServer + "token";
                return true;
            case LegacyApi.JsAuth:
                apiAddress = mainServer + "api/JsAuth";
                return true;
            case LegacyApi.Gallery:
                controller = "Gallery";
                httpMethod = HttpMethod.Put;
                action = (ApiGallery)type switch
                {
                    ApiGallery.Upload => "Upload",
                    ApiGallery.AddSystemTag => "FileSystemTag",
                    ApiGallery.UploadSignedDocument => "UploadSignedDocument",
                    _ => null,
                };
                break;
            case LegacyApi.Signature:
                controller = "DocumentSign";
                action = (ApiSignature)type switch
                {
                    ApiSignature.InitRequest => "GetRequests",
                    ApiSignature.ReadData => "PDFBytes",
                    ApiSignature.DocumentInfo => "DocInfo",
                    ApiSignature.SetRequestState => "SetRequestState",
                    ApiSignature.SaveSettings => "SaveSettings",
                    _ => null,
                };
                break;
            case LegacyApi.Prescription:
                controller = "PrescriptionSign";
                action = (ApiPrescription)type switch
                {
                    ApiPrescription.ReadData => "ReadData",
                    ApiPrescription.UpdateRequest => "UpdateRequest",
                    ApiPrescription.SaveSettings => "SaveSettings",
                    _ => null,
                };
                break;
            case LegacyApi.Epoukaz:
                controller = "EpoukazSign";
                action = (ApiEpoukaz)type switch
                {
                    ApiEpoukaz.ReadData => "ReadData",
                    ApiEpoukaz.UpdateRequest => "UpdateRequest",
                    ApiEpoukaz.SaveSettings => "SaveSettings",
                    _ => null,
                };
                break;
            case LegacyApi.PaymentTerminal:
                controller = "PaymentTerminal";
                action = (ApiPaymentTerminal)type == ApiPaymentTerminal.UpdateRequest ? "UpdateRequest" : null;
                break;
            case LegacyApi.Pos:
                controller = "POS";
                action = (Apipos)type switch
                {
                    Apipos.UpdateRequest => "UpdateRequest",
                    Apipos.GetRequestData => "GetRequestData",
                    _ => null,
                };
                break;
            case LegacyApi.CSSZePodani:
                controller = "CSSZePodaniSign";
                action = (APICSSZePodani)type switch
                {
                    APICSSZePodani.ReadData => "ReadData",
                    APICSSZePodani.UpdateRequest => "UpdateRequest",
                    APICSSZePodani.SaveSettings => "SaveSettings",
                    _ => null,
                };
                break;
            default:
                return false;
        }

        if (action is null)
        {
            return false;
        }

        apiAddress = $"{mainServer}API/{controller}/{action}";
        return true;
    }
}

/// <summary>Auth sends its form fields url-encoded; every other API sends the object as JSON.</summary>
internal sealed class LegacyApiRequestContentFactory : ILegacyApiRequestContentFactory
{
    public bool TryCreate(LegacyApi api, object sourceObject, out HttpContent content)
    {
        content = null!;
        switch (api)
        {
            case LegacyApi.None:
                return false;
            case LegacyApi.Auth:
                if (sourceObject is not IEnumerable<KeyValuePair<string, string>> fields)
                {
                    return false;
                }

                content = new FormUrlEncodedContent(fields);
                return true;
            case LegacyApi.JsAuth:
                content = new StringContent("{}", Encoding.UTF8, "application/json");
                return true;
            default:
                content = new StringContent(JsonConvert.SerializeObject(sourceObject), Encoding.UTF8, "application/json");
                return true;
        }
    }
}

/// <summary>A client for one call, asking for JSON.</summary>
internal sealed class LegacyHttpClientFactory : ILegacyHttpClientFactory
{
    public HttpClient Create(string url)
    {
        var client = new HttpClient { BaseAddress = new Uri(url) };
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        return client;
    }
}

/// <summary>"{type} {token}", when both are given.</summary>
internal sealed class LegacyAuthorizationHeaderApplier : ILegacyAuthorizationHeaderApplier
{
    public void Apply(HttpRequestMessage request, string? authTokenType, string? authToken)
    {
        if (string.IsNullOrWhiteSpace(authTokenType) || string.IsNullOrWhiteSpace(authToken))
        {
            return;
        }

        request.Headers.Authorization = new AuthenticationHeaderValue(authTokenType, authToken);
    }
}

/// <summary>A timeout, throttling or a server-side failure is worth one more try.</summary>
internal sealed class LegacyApiRetryPolicy : ILegacyApiRetryPolicy
{
    public bool ShouldRetry(HttpStatusCode statusCode) =>
        statusCode is HttpStatusCode.RequestTimeout
            or HttpStatusCode.TooManyRequests
            or HttpStatusCode.BadGateway
            or HttpStatusCode.ServiceUnavailable
            or HttpStatusCode.GatewayTimeout;
}

/// <summary>The log text of a failed status.</summary>
internal sealed class LegacyApiErrorMapper : ILegacyApiErrorMapper
{
    public string Map(HttpStatusCode statusCode) => statusCode switch
    {
        HttpStatusCode.Unauthorized => "401 Unauthorized: the session token was refused.",
        HttpStatusCode.Forbidden => "403 Forbidden: the user may not make this call.",
        HttpStatusCode.NotFound => "404 Not Found: the server has no such route.",
        _ => $"{(int)statusCode} {statusCode}",
    };
}
