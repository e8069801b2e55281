namespace QuataVik.Services.Storage;

/// <summary>
/// An S3 endpoint as "host:port" and whether it uses TLS. A scheme in the text wins over the
/// flag: "http://host:9000" is plain, "https://host" is TLS.
/// </summary>
internal readonly record struct ObjectStorageEndpoint(string HostPort, bool UseSsl)
{
    internal static ObjectStorageEndpoint Parse(string endpoint, bool useSsl)
    {
        var text = (endpoint ?? string.Empty).Trim();
        if (Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            return new ObjectStorageEndpoint(uri.Authority, uri.Scheme == Uri.UriSchemeHttps);
        }

        return new ObjectStorageEndpoint(text.TrimEnd('/'), useSsl);
    }
}
