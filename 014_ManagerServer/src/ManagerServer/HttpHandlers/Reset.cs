/*
 * A GET calls ApplicationData.Reset and, once that returns, answers with the plain-text body "OK".
 */
using System.Threading.Tasks;

using HttpFramework;

using Manager;

namespace ManagerServer.HttpHandlers
{
    sealed class Reset : HttpHandler
    {
        public override Task GetAsync()
        { 
            ApplicationData.Reset();

            Response.ContentType = "text/plain";

            Write("OK");

            return Task.CompletedTask;
        }
    }
}
