/*
 * Holds the process-wide outbound HTTP plumbing: two static handlers, the clients built on them, a
 * Flurl client and a Velopack file downloader that reuses the default client. Every client from
 * CreateClient shares SharedHandler's connection pool, while clients from CreateInsecureClient
 * share InsecureHandler's separate pool. Both factories pass disposeHandler: false, so disposing a
 * returned client leaves the handler, and every other client on it, working. The static properties
 * are built once, in declaration order, from the handlers declared above them.
 */
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Flurl.Http;
using Velopack.Sources;

namespace QuataVik.Infrastructure.Networking;

internal static class OutboundHttp
{
    /// <summary>
    /// Un unico manejador compartido: todos los clientes creados aqui, incluido
    /// el cliente Flurl por defecto, comparten el mismo pool de conexiones.
    /// </summary>
    private static readonly SocketsHttpHandler SharedHandler = new()
    {
        PooledConnectionLifetime = TimeSpan.FromMinutes(10),
        PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
        AutomaticDecompression = DecompressionMethods.All
    };

    /// <summary>
    /// Separate handler with manual client-certificate selection; unlike SharedHandler it sets no
    /// pool lifetimes and no automatic decompression.
    /// </summary>
    private static readonly HttpClientHandler InsecureHandler = new()
    {
        ClientCertificateOptions = ClientCertificateOption.Manual
    };

    /// <summary>
    /// Static initializers run top to bottom, so both handlers must stay declared above these
    /// properties; moved below, they would still be null when CreateClient runs.
    /// </summary>
    public static HttpClient Default { get; } = CreateClient();

    public static HttpClient Insecure { get; } = CreateInsecureClient();

    /// <summary>
    /// Wraps the same Default instance, so Velopack downloads go through the shared pool.
    /// </summary>
    public static IFileDownloader FileDownloader { get; } = new SharedFileDownloader(Default);

    public static FlurlClient DefaultFlurlClient { get; } = new FlurlClient(Default);

    public static HttpClient CreateClient()
    {
        return new HttpClient(SharedHandler, disposeHandler: false);
    }

    public static HttpClient CreateInsecureClient()
    {
        return new HttpClient(InsecureHandler, disposeHandler: false);
    }

    private sealed class SharedFileDownloader : IFileDownloader
    {
        private readonly HttpClient _httpClient;

        public SharedFileDownloader(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task DownloadFile(
            string url,
            string targetFile,
            Action<int> progress,
            IDictionary<string, string> headers,
            double timeoutSeconds,
            CancellationToken cancelToken)
        {
            // The linked token fires on caller cancellation or the timeout, whichever comes first;
            // with no timeout only cancelToken applies. ResponseHeadersRead lets the body be
            // streamed to disk instead of buffered in memory.
            using var request = CreateRequest(url, headers);
            using CancellationTokenSource? timeout = CreateTimeout(timeoutSeconds);
            using CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(
                cancelToken,
                timeout?.Token ?? CancellationToken.None);
            using HttpResponseMessage response = await _httpClient
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token)
                .ConfigureAwait(false);

            // A non-success status throws here, before the target file is created.
            response.EnsureSuccessStatusCode();

            // Without a Content-Length header total stays 0 and no progress is reported. Example:
            // 40960 of 163840 bytes copied gives 40960*100/163840 = 25; Math.Min keeps the value
            // at 100 if more bytes arrive than declared.
            long total = response.Content.Headers.ContentLength ?? 0;
            byte[] buffer = new byte[81920];
            long copied = 0;

            await using Stream source = await response.Content
                .ReadAsStreamAsync(linked.Token)
                .ConfigureAwait(false);
            // File.Create truncates any existing file at targetFile.
            await using FileStream destination = File.Create(targetFile);

            int read;
            while ((read = await source.ReadAsync(buffer, linked.Token).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer.AsMemory(0, read), linked.Token).ConfigureAwait(false);
                copied += read;

                if (total > 0 && progress is not null)
                {
                    progress((int)Math.Min(100, copied * 100 / total));
                }
            }
        }

        public async Task<byte[]> DownloadBytes(string url, IDictionary<string, string> headers, double timeoutSeconds)
        {
            // Without a completion option SendAsync buffers the whole body before returning, so
            // the timeout covers headers and content; these methods take no caller cancellation
            // token.
            using var request = CreateRequest(url, headers);
            using CancellationTokenSource? timeout = CreateTimeout(timeoutSeconds);
            using HttpResponseMessage response = await _httpClient
                .SendAsync(request, timeout?.Token ?? CancellationToken.None)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public async Task<string> DownloadString(string url, IDictionary<string, string> headers, double timeoutSeconds)
        {
            using var request = CreateRequest(url, headers);
            using CancellationTokenSource? timeout = CreateTimeout(timeoutSeconds);
            using HttpResponseMessage response = await _httpClient
                .SendAsync(request, timeout?.Token ?? CancellationToken.None)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private static CancellationTokenSource? CreateTimeout(double timeoutSeconds)
        {
            // Zero or negative seconds means no timeout: null is returned and callers fall back to
            // CancellationToken.None.
            return timeoutSeconds > 0
                ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds))
                : null;
        }

        private static HttpRequestMessage CreateRequest(string url, IDictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (headers is null)
            {
                return request;
            }

            // TryAddWithoutValidation skips format checks; a header the request collection
            // rejects, such as a content header, is dropped without error.
            foreach (var pair in headers)
            {
                request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
            }

            return request;
        }
    }
}

/// <summary>
/// Punto de acceso a los clientes HTTP compartidos. Los consumidores Flurl deben
/// preferir <see cref="OutboundHttp.DefaultFlurlClient"/> para reutilizar el pool;
/// crear un <c>new HttpClient()</c> fresco por llamada es lo caro.
/// </summary>
internal static class SharedHttpClients
{
    /// <summary>
    /// Returns the same instances as OutboundHttp rather than new clients, so callers share its
    /// pools.
    /// </summary>
    internal static HttpClient Default => OutboundHttp.Default;

    internal static HttpClient Insecure => OutboundHttp.Insecure;
}
