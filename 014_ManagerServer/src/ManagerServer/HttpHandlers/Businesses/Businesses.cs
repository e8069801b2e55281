using System;
using System.Linq;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses
{
    /// <summary>The businesses the signed-in user may open (all of them for an administrator), each leading to its start page, and the way to add one.</summary>
    internal sealed class Businesses : Template
    {
        internal override string GetTitle() => Strings.Businesses;

        public override void Get()
        {
            var user = this.GetCurrentUser();
            if (user == null && ((HttpApplication)Application).Edition != Edition.Enterprise)
            {
                Response.Redirect(new Login().ToUrl());
                return;
            }
            base.Get();
        }

        protected override void InnerGet()
        {
            var user = this.GetCurrentUser();
            var businesses = Objects.Get(Guid.Empty).OfType<Manager.Model.Business>()
                .Where(x => user == null || user.Type == UserType.Administrator || (user.Businesses != null && user.Businesses.Contains(x.Key)))
                .OrderBy(x => x.Name).ToArray();
            using (Div(null, null, null, null, null, null, "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose"))
            using (Div(null, null, null, null, null, null, "flex flex-col space-y-8"))
            {
                using (Div(null, null, null, null, null, null, "text-3xl font-bold"))
                    Write(Strings.Businesses);
                Hr();
                using (Table(null, "table"))
                using (TBody())
                {
                    foreach (var business in businesses)
                    {
                        using (Tr())
                        using (Td())
                        using (A(new Business.Start { FileID = business.Key }.ToUrl()))
                            Write(System.Net.WebUtility.HtmlEncode(business.Name));
                    }
                }
                if (user == null || user.Type == UserType.Administrator)
                {
                    using (Div())
                    using (PrimaryLink(new AddBusiness().ToUrl()))
                        Write(Strings.Add_Business);
                }
            }
        }
    }
}
