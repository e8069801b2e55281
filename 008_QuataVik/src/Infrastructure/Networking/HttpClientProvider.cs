using System.Net.Http;

namespace QuataVik.Infrastructure.Networking;

/// <summary>
/// Adaptador del puerto <see cref="Services.Abstractions.IHttpClientProvider"/>
/// sobre los clientes compartidos de <see cref="OutboundHttp"/>.
/// </summary>
internal sealed class HttpClientProvider : Services.Abstractions.IHttpClientProvider
{
    /// <summary>
    /// Each call returns a new client over a shared handler, so disposing it leaves the pool open.
    /// </summary>
    public HttpClient CreateDefault() => OutboundHttp.CreateClient();

    public HttpClient CreateInsecure() => OutboundHttp.CreateInsecureClient();
}
