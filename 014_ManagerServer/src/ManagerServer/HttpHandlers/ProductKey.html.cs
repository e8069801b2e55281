/*
 * Product key entry page. The GET side renders a form holding the last entered value plus either
 * an invalid-key message or an expiry notice. The POST side checks the submitted key and, on
 * failure, redirects back here with those fields set. A key passes when the serial manager accepts
 * it and the edition derived from its embedded ID is not older than this assembly's major.minor
 * version. On success the code sets the shared ProductKey.Valid flag, writes the key to a "key"
 * file in ApplicationData.BaseDirectory and redirects to a success page. Outside the server
 * edition the POST only redirects to the root.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using HttpFramework;

using Manager;

using Newtonsoft.Json;

using SeriousBit.Ellipter;

namespace ManagerServer.HttpHandlers
{
    sealed class ProductKey : Template
    {
        /// <summary>
        /// InnerPost sets these on the instances whose ToUrl builds its redirect targets, and
        /// InnerGet reads them to choose which messages to show.
        /// </summary>
        public string Value;
        public bool Invalid;
        public string Expired;

        protected override void InnerGet()
        {
            using (Div(classNames: "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose text-center"))
            {
                using (PostForm())
                {
                    using (Div(classNames: "flex flex-col space-y-8"))
                    {
                        using (Div(classNames: "text-center"))
                        {
                            I("fas fa-key text-5xl");
                        }

                        using (Div(classNames: "text-3xl font-bold"))
                        {
                            Write("Product Key");
                        }

                        InputText2("Value", "XXXXXXX - XXXXXXX - XXXXXXX - XXXXXXX - XXXXXXX - XXXXXXX", false, Value, "text-align: center", false);

                        using (PrimaryButton())
                        {
                            Write("Continue");
                        }

                        // Only major and minor count, so version 21.5.3 becomes 21.5 and prints as
                        // "21.5".
                        var version = new Version(typeof(ProductKey).Assembly.GetName().Version.Major, typeof(ProductKey).Assembly.GetName().Version.Minor);

                        if (Invalid)
                        {
                            using (Div(classNames: "font-bold text-red-600"))
                                Write("Product key is not valid. Please try again.");
                        }

                        // A non-blank Expired replaces the purchase hint with the renew message,
                        // and it can appear together with the invalid-key message.
                        if (!string.IsNullOrWhiteSpace(Expired))
                        {
                            using (Div(classNames: "font-bold text-red-600"))
                                Write($"Entered product key is valid for versions {Expired} or lower. This is version {version.ToString(2)}.");

                            using (Div(classNames: "font-bold"))
                            {
                                Write("Please visit ");
                                using (A(href: "https://portal.vendor.example/renew-server-edition", target: "_blank"))
                                    Write("our website");
                                Write(" to renew your license.");
                            }
                        }
                        else
                        {
                            using (Div(classNames: "font-bold"))
                            {
                                Write("If you do not have a product key, please visit ");
                                using (A(href: "https://portal.vendor.example/buy-server-edition", target: "_blank"))
                                    Write("our website");
                                Write(" to purchase your license.");
                            }
                        }
                    }
                }
            }
        }

        protected async override Task InnerPost()
        {
            if (Edition.IsServer == false)
            {
                Response.Redirect("/");
                return;
            }

            var data = HttpFramework.Serialization.Parse<FormData>(await Request.ReadFormAsync());

            // A blank or whitespace-only entry is reported as invalid without keeping the entered
            // value.
            if (string.IsNullOrWhiteSpace(data.Value))
            {
                Response.Redirect(new ProductKey() { Invalid = true }.ToUrl());
                return;
            }

            var version = new Version(typeof(ProductKey).Assembly.GetName().Version.Major, typeof(ProductKey).Assembly.GetName().Version.Minor);

            // Non-digit characters are stripped before comparing, so separators and spaces in the
            // entry don't matter. A match is reported as expired with a fixed edition, without
            // consulting the serial manager.
            if (String.Join(string.Empty, data.Value.Where(x => Char.IsDigit(x))) == "48709433196114874375")
            {
                Response.Redirect(new ProductKey() { Value = data.Value, Expired = "19.9" }.ToUrl());
                return;
            }

            var manager = new SerialsManager("QuavoBex Pty Ltd", "<PRIVATE_KEY>", KeyStrength.Bit64);

            manager.PublicKey = "WUG8KKHAFHVNT3XBPM6SE3JQJK2DYYD2M6CNVEJDB5XSVK7U52MHE";

            if (manager.IsValid(data.Value) == false)
            {
                Response.Redirect(new ProductKey() { Value = data.Value, Invalid = true }.ToUrl());
                return;
            }

            // The key's ID is read as a DateTime tick count, and its year and month give the
            // edition; for example, March 2021 becomes 21.3.
            var date = new DateTime(manager.GetID(data.Value));

            var edition = new Version(date.Year - 2000, date.Month);

            // Versions compare by major, then minor. For example, edition 21.3 is rejected when
            // running 21.4 but accepted when running 21.3 or 20.9.
            if (edition < version)
            {
                Response.Redirect(new ProductKey() { Value = data.Value, Expired = edition.ToString(2) }.ToUrl());
                return;
            }

            ManagerServer.ProductKey.Valid = true;

            // The key is stored exactly as entered, including any separators.
            await File.WriteAllTextAsync(Path.Combine(ApplicationData.BaseDirectory, "key"), data.Value);

            Response.Redirect(new About.ProductKeySuccess().ToUrl());
        }

        /// <summary>
        /// Shape that Serialization.Parse fills from the posted form; the input rendered in
        /// InnerGet is named "Value" to match.
        /// </summary>
        public sealed class FormData
        {
            public string Value;
        }
    }
}
