/*
 * Writes the stored bytes of one logo, picked by file and Key, as the response body. A missing
 * logo or empty content produces an empty response. A content type that does not start with image/
 * is sent as generic binary data.
 */
using ManagerServer;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Logo
{
    internal sealed class BusinessLogo : HttpHandler
    {
        public Guid Key;

        public override void Get()
        {
            var logo = Application.Objects.Get(FileID.Value)
                .OfType<Manager.Model.Logo>().SingleOrDefault(x => x.Key == Key);
            if (logo == null) return;
            if (logo.Content == null || logo.Content.Length == 0) return;
            var contentType = logo.ContentType;
            if (contentType == null || !contentType.Trim().StartsWith("image/", StringComparison.OrdinalIgnoreCase))
            {
                contentType = "application/octet-stream";
            }
            Response.ContentType = contentType;
            Response.Headers.Add("X-Content-Type-Options", "nosniff");
            Response.Headers.Add("Content-Security-Policy", "default-src 'none'; style-src 'unsafe-inline'; sandbox");
            // max-age is 31536000 seconds, or 365 days. The logo form gives every upload a fresh
            // Key, so a replaced logo gets a new URL rather than a stale cached one.
            Response.Headers.Add("Cache-Control", "public, max-age=31536000");
            Response.OutputStream.Write(logo.Content, 0, logo.Content.Length);
        }
    }
}
