using System;
using System.Threading.Tasks;
using Manager;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses
{
    /// <summary>Asks for the name of the new business, creates its data file and lists it.</summary>
    internal sealed class CreateNewBusiness : Template
    {
        internal override string GetTitle() => Strings.CreateNewBusiness;

        protected override void InnerGet()
        {
            using (Div(null, null, null, null, null, null, "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose"))
            using (PostForm())
            using (Div(null, null, null, null, null, null, "flex flex-col space-y-8"))
            {
                using (Div(null, null, null, null, null, null, "text-3xl font-bold"))
                    Write(Strings.CreateNewBusiness);
                using (Label())
                    Write(Strings.Business_Name);
                InputText(null, "form-control", "Name", null, null, null, null, null, null, null, true);
                using (PrimaryButton())
                    Write(Strings.Create);
            }
        }

        protected override async Task InnerPost()
        {
            var form = await Request.ReadFormAsync();
            var name = form["Name"].ToString().Trim();
            if (name.Length == 0)
            {
                Response.Redirect(ToUrl());
                return;
            }
            var business = new Manager.Model.Business { Key = Guid.NewGuid(), Name = name };
            ApplicationData.Process(business.Key, new Manager.Model.Object[0], null);
            Objects.Put(Guid.Empty, business);
            Response.Redirect(new Businesses().ToUrl());
        }
    }
}
