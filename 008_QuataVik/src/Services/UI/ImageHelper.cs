/*
 * Builds Avalonia bitmaps either from packaged assets or from an HTTP download; a web load returns
 * null when the request fails instead of throwing.
 */
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using QuataVik.Infrastructure.Networking;

namespace QuataVik.Services.UI;

public static class ImageHelper
{
    /// <summary>
    /// One shared client serves every download rather than one per call.
    /// </summary>
    private static readonly HttpClient ImageHttpClient = new();

    public static Bitmap LoadFromResource(Uri resourceUri)
    {
        return new Bitmap(AssetLoader.Open(resourceUri));
    }


    public static async Task<Bitmap?> LoadFromWeb(Uri url)
    {
        try
        {
            HttpResponseMessage response = await ImageHttpClient.GetAsync(url);
            // A non-success status throws HttpRequestException, so it lands in the catch below and
            // the caller gets null.
            response.EnsureSuccessStatusCode();
            // The body is buffered fully before decoding; decode errors are not caught.
            return new Bitmap(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
            
        }
        catch (HttpRequestException ex)
        {
            System.Console.WriteLine($"An error occurred while downloading image '{url}' : {ex.Message}");
            return null;
        }
    }
}
