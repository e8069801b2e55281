namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>The page a business opens on: its summary.</summary>
    internal sealed class Start : HtmlResource
    {
        public override void Get() => Response.Redirect(new Summary.Summary { FileID = FileID }.ToUrl());
    }
}
