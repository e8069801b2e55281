using System.IO;
using System.Threading.Tasks;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>Downloads the business's file as it is stored (the import page offers it before importing).</summary>
    internal sealed class Backup : HtmlResource
    {
        public override async Task GetAsync()
        {
            string path;
            using (var connection = Objects.SQLiteConnection(FileID.Value))
                path = connection.DatabasePath;
            var bytes = File.ReadAllBytes(path);
            Response.ContentType = "application/octet-stream";
            Response.Headers["Content-Disposition"] = "attachment; filename=\"" + FileID.Value.ToString("N") + ".manager\"";
            await Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
