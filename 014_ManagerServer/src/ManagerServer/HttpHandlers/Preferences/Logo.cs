using System.Linq;

namespace ManagerServer.HttpHandlers.Preferences
{
    /// <summary>The stored logo image, else the logo.png beside the program (404 when there is neither).</summary>
    sealed class Logo : HtmlResource
    {
        public override void Get()
        {
            var logo = Objects.Get(System.Guid.Empty).OfType<Manager.Model.Logo>().FirstOrDefault();
            var file = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "logo.png");
            if ((logo == null || logo.Content == null || logo.Content.Length == 0) && System.IO.File.Exists(file))
                logo = new Manager.Model.Logo { ContentType = "image/png", Content = System.IO.File.ReadAllBytes(file) };
            if (logo == null || logo.Content == null || logo.Content.Length == 0)
                throw new HttpException(404);
            Response.ContentType = logo.ContentType ?? "image/png";
            Response.Body.WriteAsync(logo.Content, 0, logo.Content.Length).GetAwaiter().GetResult();
        }
    }
}
