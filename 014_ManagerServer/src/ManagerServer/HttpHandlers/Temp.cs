/*
 * A GET answers with the process's temporary-directory path from Path.GetTempPath, as plain text.
 */
using System.IO;
using System.Threading.Tasks;

using HttpFramework;

using Microsoft.AspNetCore.Http;

namespace ManagerServer.HttpHandlers
{
    sealed class Temp : HttpHandler
    {
        public override Task GetAsync()
        {
            Response.ContentType = "text/plain";

            return Response.WriteAsync(Path.GetTempPath());
        }
    }
}
