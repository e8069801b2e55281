/*
 * Relays requests to another URL taken from the request path. A GET fetches the target and copies
 * its bytes into the response. A POST forwards the fully buffered request body and copies back the
 * reply body. Any exception becomes a 400 status with the exception message as the body.
 */
using HttpFramework;
using System.Net.Http;
using System.Threading.Tasks;


namespace ManagerServer.HttpHandlers
{
    class Cors : HttpHandler
    {
        public async override Task GetAsync()
        {
            // Paths shorter than six characters end the request with nothing written. Otherwise
            // the first six characters are dropped and the rest is used as the target URL, so a
            // 20-character path yields its last 14 characters.
            if (Request.Path.ToString().Length < 6)
                return;

            var url = Request.Path.ToString().Substring(6);

            using (var client = new HttpClient())
            {
                try
                {
                    var data = await client.GetByteArrayAsync(url);
                    await Response.Body.WriteAsync(data, 0, data.Length);
                }
                catch (System.Exception ex)
                {
                    Response.StatusCode = 400;
                    Write(ex.Message);
                }
            }
        }
        public async override Task PostAsync()
        {
            if (Request.Path.ToString().Length < 6)
                return;

            var target = Request.Path.ToString().Substring(6);

            using (var client = new HttpClient())
            {
                try
                {
                    using (var ms = new System.IO.MemoryStream())
                    {
                        // The body is read fully into memory so it can be sent as a byte array.
                        // Only those bytes are forwarded, with no request headers or content type.
                        await Request.Body.CopyToAsync(ms);

                        var response = await client.PostAsync(target, new ByteArrayContent(ms.ToArray()));

                        // PostAsync does not throw on an error status, so a remote error reply's
                        // body is still copied through.
                        var data = await response.Content.ReadAsByteArrayAsync();

                        await Response.Body.WriteAsync(data, 0, data.Length);
                    }
                }
                catch (System.Exception ex)
                {
                    Response.StatusCode = 400;
                    Write(ex.Message);
                }
            }
        }
    }
}
