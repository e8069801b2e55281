using System;
using System.Linq;
using System.Threading.Tasks;
using HttpFramework;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers
{
    /// <summary>
    /// The frame of every page: head with the stylesheets and scripts, the top bar, and the content
    /// area. The older pages wrap their content in `using (new Template(this, title))`; the newer
    /// ones derive from it and write their content in InnerGet.
    /// </summary>
    public class Template : HttpHandler, IDisposable
    {
        readonly HttpHandler page;

        public Template()
        {
            page = this;
        }

        public Template(HttpHandler page, string title)
        {
            this.page = page;
            Begin(title);
        }

        internal virtual string GetTitle() => GetType().Name;

        public override void Get()
        {
            using (new Template(this, GetTitle()))
                InnerGet();
        }

        public override Task PostAsync() => InnerPost();

        protected virtual void InnerGet()
        {
        }

        protected virtual Task InnerPost() => throw new HttpException(405);

        void Begin(string title)
        {
            var version = "?v=" + typeof(Template).Assembly.GetName().Version;
            page.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\" />");
            page.Write("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\" />");
            page.Title(title);
            // The older pages (wrapped in a Template) are written for Bootstrap, the newer ones
            // (derived from it) for Tailwind; the two don't mix on one page.
            if (page is Template)
                page.Script("resources/tailwind/tailwind.js" + version);
            else
                page.LinkStylesheet("resources/bootstrap/css/bootstrap.css" + version);
            page.LinkStylesheet("resources/fontawesome/css/fontawesome.css" + version);
            page.LinkStylesheet("resources/fontawesome/css/solid.css" + version);
            page.Write("</head><body style=\"background-color: #f5f5f5\">");
            using (page.Div(style: "background-color: #333; padding: 10px 20px; margin-bottom: 20px; font-family: 'Helvetica Neue', Helvetica, Arial, sans-serif"))
            {
                using (page.A(new Businesses.Businesses().ToUrl(), style: "color: #fff; font-weight: bold; margin-right: 20px"))
                    page.Write(Strings.Businesses);
                var user = page.Application == null ? null : page.GetCurrentUser();
                if (user != null && (user.Type == Manager.Model.UserType.Administrator || user.Type == Manager.Model.UserType.Root))
                {
                    using (page.A(new Users.Users().ToUrl(), style: "color: #fff; margin-right: 20px"))
                        page.Write(Strings.Users);
                }
                using (page.A(new Preferences.Preferences().ToUrl(), style: "color: #fff; margin-right: 20px"))
                    page.Write(Strings.Preferences);
                using (page.A(new About.About().ToUrl(), style: "color: #fff; margin-right: 20px"))
                    page.Write("About");
            }
            page.Write("<div class=\"container\" style=\"max-width: 1000px; margin: 0 auto\">");
            Menu();
        }

        /// <summary>A page of a business begins with the business's menu: its name and the tabs the user is offered.</summary>
        void Menu()
        {
            var name = page.Application == null || page.FileID == null ? null : page.Objects.GetBusinessName(page.FileID.Value);
            if (name == null)
                return;
            using (page.Div(style: "display: flex; flex-wrap: wrap; gap: 4px 16px; margin-bottom: 20px; padding: 10px; background-color: #fff; border: 1px solid #ddd; font-size: 13px"))
            {
                using (page.A(new Businesses.Business.Start { FileID = page.FileID }.ToUrl(), style: "font-weight: bold"))
                    page.Write(System.Net.WebUtility.HtmlEncode(name));
                foreach (var tab in page.GetTabs(true).GetAll().Where(x => x.Visible))
                    using (page.A(tab.HttpHandler.ToUrl()))
                        page.Write(System.Net.WebUtility.HtmlEncode(tab.DisplayName));
            }
        }

        public void Dispose()
        {
            page.Write("</div></body></html>");
        }
    }
}
