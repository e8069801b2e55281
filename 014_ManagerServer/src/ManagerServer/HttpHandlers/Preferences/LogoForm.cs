/*
 * Lets the user view and replace the business logo. GET shows the first stored logo when it has
 * content, followed by a multipart form that posts a file back to this same resource. POST deletes
 * every stored logo, stores the first uploaded file as the new one, and redirects back to the
 * form.
 */
using System.Linq;
using ManagerServer.Globalization;
using HttpFramework;
using ManagerServer;

namespace ManagerServer.HttpHandlers.Preferences
{
	sealed class LogoForm : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, Strings.BusinessLogo))
			{
                var logo = Objects.Get(System.Guid.Empty).OfType<Manager.Model.Logo>().FirstOrDefault();
                if (logo != null)
                {
                    var content = logo.Content;
                    // A logo whose content is null or empty draws no image.
                    if (content != null && content.Length > 0)
                    {
                        Img(url: new Logo() { FileID = FileID }.ToUrl(), style: "max-width: 300px; max-height: 150px");
                    }
                }
                using (Form(method: "POST", enctype: Enctype.MultipartFormData))
                {
                    using (Label())
                        Write(Strings.SelectFileFromYourComputer);

                    InputFile(name: "File");
                    Br();
                    Br();
                    InputSubmit(value: Strings.Update,
                                style: "font-weight: bold",
                                class_: "btn btn-success");
                }
            }
        }

        public override void Post()
        {
            // Remove all existing logos
            foreach (var id in Objects.Get(System.Guid.Empty).OfType<Manager.Model.Logo>().Select(x => x.Key).ToArray())
            {
                Objects.Remove(System.Guid.Empty, id);
            }

            // Put the new logo
            if (Request.Files.Count > 0)
            {
                // Only the first uploaded file is kept, under a freshly generated Guid key.
                var file = Request.Files[0];
                var logo = new Manager.Model.Logo();
                logo.Key = System.Guid.NewGuid();
                logo.ContentType = file.ContentType;
                logo.Content = file.Content;
                Objects.Put(System.Guid.Empty, logo);
            }
            Response.RedirectLocation = ToUrl();
        }
	}
}
