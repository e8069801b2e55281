/*
 * Shows a summary page of preferences in which each value is a link to the form that edits it. Get
 * renders inside the shared Template and turns away read-only users. It then writes the language,
 * a sample number and today's date, and, depending on the application's edition, either the time
 * zone offset with the current time or the application data folder. Every value is computed at
 * render time from the current settings, so the page reflects changes that the linked forms save
 * before they redirect back here.
 */
using System;
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using Query = Manager.Query;

namespace ManagerServer.HttpHandlers.Preferences {
    public sealed class Preferences : HtmlResource {
        public override void Get() {
            using (new Template(this, Strings.Preferences)) {
                var currentUser = this.GetCurrentUser();
                // A null current user passes through. Only a user whose Type is ReadOnly gets the
                // not-authorized response, and the return ends Get inside the Template's using
                // block, so the template is still closed.
                if (currentUser != null && currentUser.Type == UserType.ReadOnly) {
                    this.YouAreNotAuthorized();
                    return;
                }

                using (Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc")) {
                    using (Div(null, "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;")) {
                        using (H3(style: "margin: 0px")) {
                            Write(Strings.Preferences);
                        }
                    }

                    using (Div(style: "line-height: 200%")) {
                        using (Span(style: "font-weight: bold")) {
                            Write(Strings.Language);
                        }
                        Br();
                        // Reads the same stored language that LanguageForm saves. The English name
                        // is added in grey only when it differs from the native name.
                        var language = Query.Language.GetLanguage(this.Objects);
                        using (A(url: new LanguageForm().ToUrl())) {
                            Write(language.NativeName);
                        }

                        if (language.NativeName != language.EnglishName) {
                            using (Span(style: "color: #ccc; margin-left: 10px")) {
                                Write(language.EnglishName);
                            }
                        }

                        Br();
                        Br();
                        using (Span(style: "font-weight: bold")) {
                            Write(Strings.NumberFormat);
                        }
                        Br();
                        // A fixed sample amount is formatted with the current number settings, so
                        // the link text itself previews the chosen format, such as its grouping
                        // and decimal separators.
                        var numberFormat = (123456789.00m).ToNumberString();
                        using (A(url: new NumberFormatForm().ToUrl())) {
                            Write(numberFormat);
                        }

                        Br();
                        Br();
                        using (Span(style: "font-weight: bold")) {
                            Write(Strings.DateFormat);
                        }
                        Br();
                        // Today's date in short display form previews the chosen date format in
                        // the same way.
                        var dateFormat = DateTimeWithTimeZone.Today.ToLocalShortDisplayString();
                        using (A(url: new DateFormatForm().ToUrl())) {
                            Write(dateFormat);
                        }

                        Br();
                        Br();
                        // The cast to the concrete HttpApplication gives access to Edition, and it
                        // throws if the application is of another type.
                        var application = (HttpApplication)this.Application;
                        // The Server and Cloud editions show the time zone as the base UTC offset
                        // text, with the current time beside it in grey for comparison.
                        if (application.Edition == Edition.Server || application.Edition == Edition.Cloud) {
                            using (Span(style: "font-weight: bold")) {
                                Write("Timezone");
                            }
                            Br();
                            using (A(url: new TimezoneForm().ToUrl())) {
                                Write(DateTimeWithTimeZone.GetOffsetToUtcString(DateTimeWithTimeZone.BaseUtcOffset));
                            }
                            using (Span(style: "color: #ccc; margin-left: 10px")) {
                                Write(DateTimeWithTimeZone.Now.ToShortTimeString());
                            }
                            Br();
                            Br();
                        }

                        // Only the Windows edition lists the data folder, and the path links to
                        // ChangeFolder.
                        if (application.Edition == Edition.Windows) {
                            using (Span(style: "font-weight: bold")) {
                                Write(Strings.ApplicationData);
                            }
                            Br();
                            using (A(url: new ChangeFolder().ToUrl())) {
                                Write(this.Objects.BaseDirectory);
                            }
                            Br();
                            Br();
                        }
                    }
                }
            }
        }
    }
}
