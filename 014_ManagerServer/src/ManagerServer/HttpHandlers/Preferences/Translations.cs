/*
 * Renders a ranked table of translation progress per language. Get walks TranslationProgress.Stats
 * in order of remaining-string count and skips English variants, languages with no listed
 * translators and languages with nothing translated. For each language it keeps, it computes a
 * whole-number percentage. Each of these becomes a row with its running rank, its native and
 * English names, the translator names joined by commas and a progress bar, which is styled as
 * complete at 100 percent. A join-team button appears only when the application is not whitelabel.
 */
using System;
using System.Linq;
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Query = Manager.Query;

namespace ManagerServer.HttpHandlers.Preferences {
    internal sealed class Translations : HtmlResource {
        public override void Get() {
            using (new Template(this, Strings.TranslationProgress)) {
                using (Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc")) {
                    using (Div(null, "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;")) {
                        // The external join button is left out when the application is marked
                        // Whitelabel.
                        if (!((HttpApplication)this.Application).Whitelabel) {
                            using (A(url: "https://webtranslateit.com/en/projects/2694-Manager/invitation_request", @class: "btn btn-primary", style: "font-weight: bold; float: right", target: "_blank")) {
                                Write(Strings.JoinTranslationTeam);
                            }
                        }

                        using (H3(style: "margin: 0px")) {
                            Write(Strings.TranslationProgress);
                        }
                    }

                    using (Table(style: "width: 100%; border-collapse: separate; border-spacing: 5px")) {
                        // Each Translators.Values pair is read as translator name (Item1) and
                        // language code (Item2), and Item2 is matched against each stats entry's
                        // code.
                        var contributors = Translators.Values;
                        // The dictionary is keyed by Name for lookups below. ToDictionary throws
                        // on duplicate names, and infos[x.Item1] throws if a stats code has no
                        // matching LanguageInfo.
                        var infos = LanguageInfo.GetAll().ToDictionary(x => x.Name);
                        var translationNumber = 0;
                        // Item2 is an array of counts in which index 0 is read as the total and
                        // index 3 as the remaining count. Sorting ascending by remaining puts the
                        // most complete languages first.
                        foreach (var x in TranslationProgress.Stats.OrderBy(x => x.Item2[3])) {
                            // Codes starting with "en-" are skipped, so English variants never get
                            // a row.
                            if (x.Item1.StartsWith("en-")) {
                                continue;
                            }
                            var translators = contributors.Where(t => t.Item2 == x.Item1).Select(t => t.Item1).OrderBy(t => t).ToArray();
                            if (!translators.Any()) {
                                continue;
                            }
                            var total = x.Item2[0];
                            var remaining = x.Item2[3];
                            var translated = total - remaining;
                            int percentage;
                            // A fully translated language gets exactly 100 without any division. A
                            // language with nothing translated is dropped and takes no rank
                            // number.
                            if (remaining == 0) {
                                percentage = 100;
                            } else if (translated == 0) {
                                continue;
                            } else {
                                // Floor rounds down, so only finished languages reach 100. For
                                // example, with total 250 and remaining 3, translated is 247 and
                                // 247 / 2.5 = 98.8, which floors to 98.
                                percentage = (int)Math.Floor(translated / (total / 100m));
                            }
                            // The counter increments only for rows that are actually shown, so the
                            // badges run 1, 2, 3 without gaps.
                            translationNumber++;
                            var info = infos[x.Item1];
                            using (Tr()) {
                                using (Td(style: "text-align: right; vertical-align: top")) {
                                    using (Span(null, "badge")) {
                                        Write(translationNumber.ToString());
                                    }
                                }
                                using (Td()) {
                                    using (Span(style: "font-weight: bold; font-size: 14px")) {
                                        Write(info.NativeName);
                                    }
                                    if (info.NativeName != info.EnglishName) {
                                        Write("&nbsp;&nbsp;");
                                        using (Span(style: "color: #999")) {
                                            Write(info.EnglishName);
                                        }
                                    }
                                    Br();
                                    using (Span(style: "color: #666; font-size: 11px")) {
                                        Write(string.Join(", ", translators));
                                    }
                                }
                                using (Td(style: "width: 200px; vertical-align: top")) {
                                    using (Div(null, "progress", style: "margin-bottom: 0px")) {
                                        // The bar width uses the current culture's percent symbol,
                                        // while the label inside it uses a literal "%".
                                        using (Div(null, "progress-bar" + (percentage == 100 ? " progress-bar-success" : ""), style: "width: " + percentage + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol)) {
                                            using (Span(style: "font-size: 11px; font-weight: bold")) {
                                                Write(percentage + "%");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
