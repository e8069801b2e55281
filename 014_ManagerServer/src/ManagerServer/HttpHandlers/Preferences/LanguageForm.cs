/*
 * Renders a form for choosing the interface language and stores the choice. Get builds a dropdown
 * of every language from LanguageInfo.GetAll, sorted by native name, and preselects the language
 * that Query.Language.GetLanguage reads from this.Objects. It also emits a hidden Key field and a
 * submit button. Post parses the posted form into a Manager.Model.Language, saves it under
 * Guid.Empty, reloads the strings for the chosen value and redirects to the Preferences page.
 */
using System;
using System.Linq;
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using ManagerServer.Extensions;
using Query = Manager.Query;

namespace ManagerServer.HttpHandlers.Preferences {
    internal sealed class LanguageForm : HtmlResource {
        public override void Get() {
            using (new Template(this, Strings.Preferences)) {
                using (Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc")) {
                    using (Form()) {
                        using (Div(null, "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;")) {
                            using (H3(style: "margin: 0px")) {
                                Write(Strings.Language);
                            }
                        }

                        using (Div(null, "form-group")) {
                            // The link to the translation-progress page floats right, so it is
                            // emitted before the label to sit on the same line as it.
                            using (A(url: new Translations().ToUrl(), style: "float: right; font-size: 12px")) {
                                Write(Strings.TranslationProgress);
                            }

                            using (Label()) {
                                Write(Strings.Language);
                            }
                            // The bind argument ties this select to the Value field that Post
                            // reads back as language.Value, so each option's value must be a
                            // LanguageInfo Name.
                            using (Select(null, "form-control", bind: "Value")) {
                                var language = Query.Language.GetLanguage(this.Objects);
                                foreach (var info in LanguageInfo.GetAll().OrderBy(x => x.NativeName)) {
                                    var text = info.NativeName;
                                    // Both names are shown only when they differ, as the native
                                    // name followed by " — " and the English name; a language
                                    // whose two names match shows one name.
                                    if (info.NativeName != info.EnglishName) {
                                        text += " — " + info.EnglishName;
                                    }
                                    Option(value: info.Name, selected: language.Name == info.Name, text: text);
                                }
                            }
                        }

                        using (Div(null, "form-group", style: "margin-top: 40px; text-align: center")) {
                            // The hidden Key field sends the Language serialization identifier
                            // along with the selected value.
                            this.InputHidden(null, "Key", Manager.Serialization.Language.ToString());
                            this.InputSubmit(null, "btn btn-success btn-lg", "font-weight: bold", text: Strings.Update);
                        }
                    }
                }
            }
        }

        public override void Post() {
            // Restricted users are stopped here, before anything is parsed or written.
            this.EnsureCurrentUserNotRestricted();
            var language = Request.Form.Parse<Manager.Model.Language>();
            // Using Guid.Empty as the key means there is one language record, and each update
            // overwrites it.
            this.Objects.Put(Guid.Empty, language);
            // The localized strings are reloaded right away so the page reached by the redirect
            // renders in the new language.
            LanguageInfo.UpdateStrings(language.Value);
            this.Response.Redirect(new Preferences().ToUrl());
        }
    }
}
