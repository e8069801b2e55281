using System.Linq;

namespace ManagerServer.HttpHandlers.Preferences
{
    /// <summary>The stored logo image (404 when there is none).</summary>
    sealed class Logo : HtmlResource
    {
        public override void Get()
        {
            var logo = Objects.Get(System.Guid.Empty).OfType<Manager.Model.Logo>().FirstOrDefault();
            if (logo == null || logo.Content == null || logo.Content.Length == 0)
                throw new HttpException(404);
            Response.ContentType = logo.ContentType ?? "image/png";
            Response.Body.WriteAsync(logo.Content, 0, logo.Content.Length).GetAwaiter().GetResult();
        }
    }
}
