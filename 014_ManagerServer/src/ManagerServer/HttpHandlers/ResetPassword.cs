using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers
{
    /// <summary>
    /// Stand-in for the cloud edition's account service, which resets passwords by email: here the
    /// administrator sets a new password on the Users page.
    /// </summary>
    sealed class ResetPassword : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.Password))
            using (Div(style: "margin-top: 50px; padding: 50px; background-color: #fff; border: 1px solid #ccc"))
                Write("Ask your administrator to set a new password for you on the Users page.");
        }
    }
}
