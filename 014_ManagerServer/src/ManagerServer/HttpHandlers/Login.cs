/*
 * Serves the login page and handles its form submission. Get sends an already signed-in user to
 * the businesses list. Otherwise it prefills the username from the session cookie and renders the
 * form through the private Get overload, which Post also calls with error set to show the form
 * again. Post tries, in order, the support account (cloud edition only, checked by a remote
 * service), the administrator account (checked against a bcrypt hash stored in a file), and then
 * ordinary users stored under the empty key. Each success stores a fresh session token in the user
 * record, sets a "session" cookie and redirects to the businesses list.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses;
using ManagerServer.HttpHandlers.Preferences;
using ManagerServer.HttpHandlers.Users;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ManagerServer.HttpHandlers
{
    sealed class Login : HtmlResource
    {
        public override void Get() {
            if (this.GetCurrentUser() != null) {
                this.Response.Redirect(new Businesses.Businesses().ToUrl());
                return;
            }
            string username = null;
            var cookie = this.Request.Cookies["session"];
            if (cookie != null && !string.IsNullOrWhiteSpace(cookie.Value)) {
                // The cookie value is the user key's short string followed by the session token,
                // so the first 22 characters are turned back into the key. Only the matching
                // user's name is used here, to prefill the field.
                Guid userKey = cookie.Value.Substring(0, 22).FromShortString();
                var user = Objects.Get(Guid.Empty).OfType<User>().SingleOrDefault(x => x.Key == userKey);
                if (user != null) {
                    username = user.Username;
                }
            }
            Get(username, false);
            return;
        }

        void Get(string username, bool error) {
            using (new Template(this, Strings.Login)) {
                using (Div(style: "margin-top: 50px; padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc")) {
                    using (var form = Form(method: "POST")) {
                        // A logo.png next to the executable replaces the plain heading with an
                        // image served by the Logo handler.
                        if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.png"))) {
                            using (var title = Div(style: "text-align: center; margin-bottom: 20px; padding-bottom: 20px")) {
                                Img(new Preferences.Logo().ToUrl(), style: "max-width: 100%");
                            }
                        }
                        else {
                            using (var title = Div(@class: "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;")) {
                                using (H3(style: "margin: 0px")) {
                                    Write(Strings.Login);
                                }
                            }
                        }

                        // When the only stored users are the administrator and support entries, or
                        // there are none, the field is locked to "administrator".
                        bool mayChooseAnotherUsername = Objects.Get(Guid.Empty).OfType<User>().Any(x => x.Key != Users.Users.Administrator && x.Key != Users.Users.Support);
                        if (!mayChooseAnotherUsername) {
                            username = "administrator";
                        }

                        using (var div = Div(@class: "form-group")) {
                            using (var label = Label()) {
                                Write(Strings.Username);
                            }
                            if (mayChooseAnotherUsername) {
                                InputText(@class: "form-control", name: "Username", value: username, autofocus: true, tabIndex: 1);
                            } else {
                                InputText(@class: "form-control", value: username, disabled: true, tabIndex: 1);
                                // A disabled input is not submitted with the form, so this hidden
                                // field carries the fixed username to Post.
                                InputHidden(name: "Username", value: username);
                            }
                        }

                        using (var div = Div(@class: "form-group")) {
                            // The password-reset link appears only in the cloud edition, the same
                            // edition that allows the support login in Post.
                            if (((HttpApplication)Application).Edition == Edition.Cloud) {
                                using (A(new ResetPassword().ToUrl(), style: "float: right; font-size: 11px")) {
                                    Write("Forgot your password?");
                                }
                            }
                            using (var label = Label()) {
                                Write(Strings.Password);
                            }
                            // Focus goes to the password box when a username is already filled in,
                            // and otherwise stays on the username box.
                            InputPassword(name: "Password", @class: "form-control", tabIndex: 2, autofocus: !string.IsNullOrWhiteSpace(username));
                        }

                        using (var div = Div(@class: "form-group", style: "margin-top: 20px")) {
                            InputSubmit(style: "font-weight: bold", tabIndex: 3, @class: "btn btn-primary", value: Strings.Login);
                        }

                        if (error) {
                            using (var div = Div(style: "color: red; font-weight: bold")) {
                                Write(Strings.InvalidUsernameOrPassword);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Reads the bcrypt hash from the "password" file in Objects.BaseDirectory. If the file is
        /// missing or blank, a blank or whitespace password returns true and any other password
        /// returns false. A hash that cannot be parsed gives false instead of an exception.
        /// </summary>
        public bool VerifyAdministratorPassword(string password) {
            var passwordPath = Path.Combine(Manager.Objects.BaseDirectory, "password");
            string hashedPassword = null;
            if (File.Exists(passwordPath)) {
                hashedPassword = File.ReadAllText(passwordPath);
            }
            if (!string.IsNullOrWhiteSpace(hashedPassword)) {
                try {
                    if (BCrypt.Net.BCrypt.Verify(password, hashedPassword)) {
                        return true;
                    }
                } catch (BCrypt.Net.SaltParseException) {
                    return false;
                }
            } else if (string.IsNullOrWhiteSpace(password)) {
                return true;
            }
            return false;
        }

        public override void Post() {
            var form = HttpFramework.Serialization.Parse<FormData>(this.Request.Form);

            // An empty username shows the form again with the error message.
            if (string.IsNullOrWhiteSpace(form.Username)) {
                Get(form.Username, true);
                return;
            }
            
            // The remote service answers with the body text "True" on success. On any other reply,
            // control falls through: "support" is not "administrator", and the user query below
            // excludes the Support key, so the attempt ends with the error form.
            if (((HttpApplication)Application).Edition == Edition.Cloud && form.Username == "support") {
                var wc = new WebClient();
                var nameValue = new NameValueCollection();
                nameValue.Add("Password", form.Password);
                byte[] r = wc.UploadValues("http://accounts.example:8080/verify-admin-password", nameValue);
                if (Encoding.UTF8.GetString(r) == "True") {
                    // The support record is rebuilt on every login with a new session token, and
                    // it replaces whatever is stored under that key.
                    var user = new User() {
                        Key = Users.Users.Support,
                        Name = "Support",
                        Session = Guid.NewGuid().ToShortString(),
                        Type = UserType.Administrator,
                        Username = "support" 
                    };
                    Objects.Put(Guid.Empty, user);
                    // The cookie value is the key's short string plus the session, which is the
                    // layout Get reads back with its 22-character prefix.
                    this.Response.Cookies.Add(new Cookie() {
                        Name = "session",
                        Value = user.Key.ToShortString() + user.Session,
                        Expires = DateTime.UtcNow.AddYears(1)
                    });
                    this.Response.Redirect(new Businesses.Businesses().ToUrl());
                    return;
                }
            }

            // The administrator name must match exactly in lower case, whereas ordinary usernames
            // below are compared without regard to case.
            if (form.Username == "administrator" && VerifyAdministratorPassword(form.Password)) {
                // Like the support user, the administrator record is written again on each login
                // with a new session token.
                var administrator = new User() { 
                    Key = Users.Users.Administrator,
                    Name = "Administrator",
                    Session = Guid.NewGuid().ToShortString(),
                    Type = UserType.Administrator,
                    Username = "administrator"  
                };
                Objects.Put(Guid.Empty, administrator);
                this.Response.Cookies.Add(new Cookie() { 
                    Name = "session", 
                    Value = administrator.Key.ToShortString() + administrator.Session,
                    Expires = DateTime.UtcNow.AddYears(1),
                    HttpOnly = true
                });
                this.Response.Redirect(new Businesses.Businesses().ToUrl());
                return;
            }

            // A blank password is rejected before the lookup, so only the administrator path above
            // can accept an empty password.
            if (string.IsNullOrWhiteSpace(form.Password)) {
                Get(form.Username, true);
                return;
            }

            // The lookup skips the built-in administrator and support keys and users without a
            // username. It compares names case-insensitively, so "Alice" matches "alice". If
            // several users share a name, the first one found is used.
            var user2 = Objects.Get(Guid.Empty).OfType<User>().
                Where(x => x.Key != Users.Users.Support && x.Key != Users.Users.Administrator).
                Where(x => !string.IsNullOrWhiteSpace(x.Username)).
                Where(x => x.Username.ToLowerInvariant() == form.Username.ToLowerInvariant()).
                FirstOrDefault();
            if (user2 == null) {
                Get(form.Username, true);
                return;
            }
            // An account with no stored hash cannot log in, because Verify would have nothing to
            // check against.
            if (string.IsNullOrWhiteSpace(user2.Password)) {
                Get(form.Username, true);
                return;
            }
            if (!BCrypt.Net.BCrypt.Verify(form.Password, user2.Password)) {
                Get(form.Username, true);
                return;
            }
            // Each successful login gets a new token, and the record is saved again so the cookie
            // written next matches the stored session.
            user2.Session = Guid.NewGuid().ToShortString();
            Objects.Put(Guid.Empty, user2);
            this.Response.Cookies.Add(new Cookie() { 
                Name = "session", 
                Value = user2.Key.ToShortString() + user2.Session,
                Expires = DateTime.UtcNow.AddYears(1)
            });
            this.Response.Redirect(new Businesses.Businesses().ToUrl());
        }

        /// <summary>
        /// Filled by Serialization.Parse from the posted form fields named Username and Password.
        /// Either field may be null or blank, and Post checks both before use.
        /// </summary>
        public sealed class FormData
        {
            public string Username;
            public string Password;
        }
    }
}
