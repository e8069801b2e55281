using System;
using System.Linq;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Users
{
    /// <summary>The users who may sign in, and a form adding one with its type and the businesses it may open (administrators only).</summary>
    public sealed class Users : HtmlResource
    {
        /// <summary>Keys of the two built-in accounts (the administrator and vendor support).</summary>
        public static readonly Guid Administrator = new Guid("00000000-0000-0000-0000-000000000001");
        public static readonly Guid Support = new Guid("00000000-0000-0000-0000-000000000002");

        bool MayManage()
        {
            var user = this.GetCurrentUser();
            return user != null && (user.Type == UserType.Administrator || user.Type == UserType.Root);
        }

        public override void Get()
        {
            using (new Template(this, Strings.Users))
            {
                if (!MayManage())
                {
                    YouAreNotAuthorized();
                    return;
                }
                using (Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc"))
                {
                    using (Div(null, "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;"))
                    using (H3(style: "margin: 0px"))
                        Write(Strings.Users);
                    using (Table(null, "table table-striped"))
                    {
                        using (Tr())
                        {
                            using (Th()) Write(Strings.Name);
                            using (Th()) Write(Strings.Username);
                        }
                        foreach (var user in Objects.Get(Guid.Empty).OfType<User>().Where(x => x.Key != Support).OrderBy(x => x.Name))
                        {
                            using (Tr())
                            {
                                using (Td()) Write(System.Net.WebUtility.HtmlEncode(user.Name));
                                using (Td()) Write(System.Net.WebUtility.HtmlEncode(user.Username));
                            }
                        }
                    }
                    using (Form(method: "POST"))
                    {
                        foreach (var field in new[] { "Name", "Username" })
                        {
                            using (Div(null, "form-group"))
                            {
                                using (Label()) Write(field == "Name" ? Strings.Name : Strings.Username);
                                InputText(@class: "form-control", name: field);
                            }
                        }
                        using (Div(null, "form-group"))
                        {
                            using (Label()) Write(Strings.Password);
                            InputPassword(name: "Password", @class: "form-control");
                        }
                        using (Div(null, "form-group"))
                        using (Select(null, "form-control", name: "Type"))
                        {
                            foreach (var type in new[] { UserType.Restricted, UserType.ReadOnly, UserType.Administrator })
                                Option(value: type.ToString(), selected: type == UserType.Restricted, text: type.ToString());
                        }
                        using (Div(null, "form-group"))
                        using (Select(null, "form-control", name: "Businesses", multiple: true))
                        {
                            foreach (var business in Objects.Get(Guid.Empty).OfType<Manager.Model.Business>().OrderBy(x => x.Name))
                                Option(value: business.Key.ToString(), text: System.Net.WebUtility.HtmlEncode(business.Name));
                        }
                        InputSubmit(@class: "btn btn-primary", value: Strings.Create);
                    }
                }
            }
        }

        public override void Post()
        {
            if (!MayManage())
                throw new HttpException(403);
            var form = HttpFramework.Serialization.Parse<User>(Request.Form);
            if (string.IsNullOrWhiteSpace(form.Username) || string.IsNullOrWhiteSpace(form.Password))
            {
                Response.Redirect(ToUrl());
                return;
            }
            form.Key = Guid.NewGuid();
            form.Password = BCrypt.Net.BCrypt.HashPassword(form.Password);
            Objects.Put(Guid.Empty, form);
            Response.Redirect(ToUrl());
        }
    }
}
