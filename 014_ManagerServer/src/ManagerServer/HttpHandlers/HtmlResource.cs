/*
 * Renders shared HTML pieces for server pages: highlighted search matches, a not-authorised panel,
 * form inputs wired through data-bind expressions, select2 lookups, a notice for rows hidden by a
 * filter, paging controls and inline JSON. Each helper writes straight to the response through the
 * base handler's Write and element builders. Output therefore follows call order, and nested using
 * blocks close their elements in reverse order. A stopwatch started when the page object is built
 * measures the request until GetProcessingTimeinMs stops it.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;

namespace ManagerServer.HttpHandlers
{
    /// <summary>
    /// Base for HTML pages; derived pages call these helpers while building their output.
    /// </summary>
    public abstract class HtmlResource : HttpHandler
    {
        /// <summary>
        /// Runs from construction, so the measured time covers everything the page does after it is
        /// created.
        /// </summary>
        readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        public HtmlResource() {
            stopwatch.Start();
        }

        /// <summary>
        /// Stops the clock, so the first call fixes the value and any later call returns the same
        /// number of milliseconds.
        /// </summary>
        internal long GetProcessingTimeinMs() {
            stopwatch.Stop();
            return stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Writes text with the first match of term wrapped in a yellow span. A blank term, blank
        /// text or no match writes the text unchanged.
        /// </summary>
        internal void WriteMark(string text, string term) {
            if (string.IsNullOrWhiteSpace(term)) {
                Write(text);
                return;
            }
            if (string.IsNullOrWhiteSpace(text)) {
                Write(text);
                return;
            }
            // A result of -1 means no match. Any other result is taken as the start index of a
            // match that is term.Length characters long.
            var match = Normalization.IndexOf2(text, term);
            if (match == -1) {
                Write(text);
                return;
            }
            // Example: text "Invoice 42" with term "voice" found at 2 writes "In", then "voice"
            // highlighted, then " 42".
            Write(text.Substring(0, match));
            using (Span(style: "background-color: yellow; color: #000")) {
                Write(text.Substring(match, term.Length));
            }
            Write(text.Substring(match + term.Length));
        }

        /// <summary>
        /// Writes a centred panel with an icon, a heading and an explanation that names the host of
        /// the current request.
        /// </summary>
        internal void YouAreNotAuthorized() {
            using (Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc; text-align: center")) {
                using (var div = Div()) {
                    Img("resources/webalys/_64px/users-40.png", style: "opacity: 0.8");
                }
                using (var div = Div(style: "font-size: 24px; font-weight: bold; color: #333; padding-top: 20px")) {
                    Write("You are not authorised");
                }
                using (var div = Div(style: "font-weight: bold; padding-top: 20px; line-height: 175%")) {
                    Write($"You are not authorised to access this part of the system. Only administrators of <u>{Request.Url.Host}</u> are allowed.");
                }
            }
        }

        /// <summary>A text input in the long positional form the older settings forms write it.</summary>
        internal void InputText(string id, string @class, string name, string style, string value, string title, bool disabled, string placeholder, string dataBind, string maxlength, bool autofocus, string pattern, string min, string max, bool? required, Tuple<string, string>[] attributes) {
            // Passes the positional form on to the named-argument InputText of the base handler.
            InputText(id: id, @class: @class, name: name, style: style, value: value, disabled: disabled, placeholder: placeholder, dataBind: dataBind, maxlength: maxlength, autofocus: autofocus, required: required, attribs: attributes);
        }

        /// <summary>A text area in the positional form the older pages write it: id, class, style, name, then (the import
        /// page's preview) its value; the tenth, as the recurring sales invoice form names it, is htmlEncode.</summary>
        internal void Textarea(string id, string @class, string style, string name, string placeholder = null, string value = null, string maxlength = null, string dataBind = null, string rows = null, bool? htmlEncode = null, bool disabled = false, Tuple<string, string>[] attributes = null) {
            base.Textarea(id: id, @class: @class, name: name, style: style, placeholder: placeholder, dataBind: dataBind, value: value);
        }

        internal void InputDate(string dataBindValue = null, string placeholder = null) {
            // Fixed at 100 pixels wide with centred text. Example: dataBindValue "Date" produces
            // the binding "datePicker: Date".
            InputText(@class: "form-control input-sm", width: 100, style: "margin-bottom: 0px; text-align: center", autofocus: false, placeholder: placeholder, dataBind: $"datePicker: {dataBindValue}");
        }

        internal void Select2WithAutocomplete(string value = null, string filterBy = null, string style = null, string url = null, string placeholder = null, string styles = null) {
            // style and styles are alternative names for the same value. styles is used only when
            // style is null.
            style ??= styles;
            // Example: value "Customer" with filterBy "Supplier" gives "select2data: Customer,
            // attr: { 'data-autocomplete-filterby': Supplier }". The doubled braces in the string
            // produce single literal braces.
            string dataBind = $"select2data: {value}";
            if (!string.IsNullOrWhiteSpace(filterBy)) {
                dataBind += $", attr: {{ 'data-autocomplete-filterby': {filterBy} }}";
            }
            using (Div()) {
                InputHidden(style: style, dataBind: dataBind, attribs: new[] { Tuple.Create("autocomplete", url), Tuple.Create("placeholder", placeholder) });
            }
        }

        /// <summary>A select2 lookup over url for the field named value, posted under that name; name is its placeholder.</summary>
        internal void InputItemAutocomplete(string value, string filterBy = null, string style = null, string url = null, string name = null) {
            using (Div()) {
                InputHidden(name: value, style: style, dataBind: $"select2data: {value}", attribs: new[] { Tuple.Create("autocomplete", url), Tuple.Create("placeholder", name) });
            }
        }

        /// <summary>
        /// Returns a component that has already written the opening select tag. Wrap the call in a
        /// using block so the closing tag is written after the options.
        /// </summary>
        internal Select2Component Select2(string value = null, string filterBy = null, string style = null, string autocomplete = null, string placeholder = null) {
            return new Select2Component(Response, value, style, placeholder);
        }

        /// <summary>
        /// Writes into the parent page's response rather than its own, and relies on Dispose to
        /// close the select element it opened.
        /// </summary>
        internal sealed class Select2Component : HtmlResource, IDisposable
        {
            /// <summary>
            /// Adopts the given response before writing anything, so the opening tag and the first
            /// option go to the same output as the page.
            /// </summary>
            public Select2Component(HttpResponse r = null, string value = null, string style = null, string placeholder = null) {
                this.Response = r;
                Write($"<select data-bind=\"select2data: {value}\" style=\"{style}\" data-placeholder=\"{placeholder}\">");
                Option();
            }

            /// <summary>An option with its settings (an option's currency code) as data- attributes.</summary>
            public void Option(string id, string @class, string style, string value, bool? selected, string display, string data, string text, params Tuple<string, string>[] attributes) {
                // Prefixes each extra attribute name with "data-", so ("currency", "EUR") becomes
                // data-currency="EUR". The label falls back from display to text to value.
                using (Open("option", id, @class, style, null, null, attributes.Select(x => Tuple.Create("data-" + x.Item1, x.Item2)).ToArray(), ("value", value), ("selected", selected)))
                    Write(display ?? text ?? value);
            }

            /// <summary>
            /// Writes the closing tag, so the tag is written only when the component is disposed.
            /// </summary>
            public void Dispose() {
                Write("</select>");
            }
        }

        /// <summary>
        /// autocomplete falls back to url in the same way that style falls back to styles.
        /// </summary>
        internal void InputStringAutocomplete(string dataBindValue = null, string @class = null, string style = null, string placeholder = null, string autocomplete = null, string styles = null, string url = null) {
            autocomplete ??= url;
            // A null class still yields "form-control input-sm" because the leading space is
            // trimmed. The lookup source is quoted inside the typeahead binding.
            InputText(@class: (@class + " form-control input-sm").Trim(), style: style ?? styles, placeholder: placeholder, dataBind: $"value: {dataBindValue}, typeahead: '{autocomplete}'");
        }

        /// <summary>The lines grid in the form the bank payment form names its options: the amount, account and quantity
        /// columns, the contacts (customers and suppliers, with the invoice a line settles), the lines' currency (the others
        /// are accepted; the grid has no column for them).</summary>
        internal void DisplayLines(string propertyName, Guid? fileId, bool hiddenColumns = false, bool disbursement = false, bool numbers = false, bool description = false, bool locations = false, bool quantity = false, bool unit = false, bool positiveUnits = false, bool allocation = false, bool amounts = false, bool amountSort = false, bool requireRate = false, bool invoices = false, bool contacts = false, bool reveneues = false, bool accounts = false, bool enableAccountCreation = false, bool displayAmountInAccountCurrency = false, bool lastColumnPadding = false, string currencyCalculation = null) {
            // Maps the flags onto the shared lines-grid helper. The contacts flag switches on both
            // the receivable and the payable account columns.
            Helpers.Forms.HtmlResourceExtension.DisplayLines(this, propertyName, fileId, amountColumn: amounts, accountColumn: accounts, qtyColumn: quantity, accountsReceivableAccount: contacts, accountsPayableAccount: contacts, billableExpenses: disbursement, currencyExpression: currencyCalculation);
        }

        /// <summary>
        /// Shows nothing unless a filter term is set and at least one row was hidden. Otherwise it
        /// reports the count and offers an undo link.
        /// </summary>
        internal void HiddenRows(string term, int hidden, string undoUrl) {
            if (string.IsNullOrWhiteSpace(term) || hidden <= 0) {
                return;
            }
            using (Div(style: "background-color: #ffffee; padding: 5px 10px; font-size: 11px; border-bottom: 1px solid #ddd")) {
                // The term is HTML-encoded before it is placed in the markup. The count is a
                // number, so it goes in as it is.
                Write(string.Format(ManagerServer.Globalization.Strings.HiddenRowsCount, $"<b>{hidden}</b>", $"<b>{System.Net.WebUtility.HtmlEncode(term)}</b>"));
                Write(".&nbsp;");
                using (var a = A(undoUrl, style: "font-weight: bold")) {
                    Write(ManagerServer.Globalization.Strings.Undo);
                }
            }
        }

        /// <summary>
        /// Shows first, previous, next and last buttons around a "page X of Y" label. take is the
        /// divisor, so it must be greater than zero.
        /// </summary>
        internal void Pagination(int skip, int take, int total, string url, bool footer) {
            // Adds the separator so "Skip=...&Take=..." can be appended whether or not url already
            // has a query string.
            if (url.Contains("?")) {
                url += "&";
            } else {
                url += "?";
            }
            // Paging is shown only when there is more than one page or the view has already moved
            // past the first row.
            if (total > take || skip > 0) {
                int remainder;
                // Example: total 45 with take 20 gives 2 pages remainder 5, rounded up to 3 pages.
                // With total 40 the remainder is 0 and the result stays at 2 pages.
                var numberOfPages = Math.DivRem(total, take, out remainder);
                if (remainder > 0) {
                    numberOfPages++;
                }
                // A remainder of zero means the last page is full. Setting it to take makes total
                // - remainder point to the start of that page: 40 - 20 = 20.
                if (remainder == 0) {
                    remainder = take;
                }
                var currentPage = 1;
                if (skip > 0) {
                    // Integer division maps any skip inside a page to that page. Example: skip 20
                    // or 25 with take 20 both give page 2.
                    currentPage = (skip / take) + 1;
                }
                var classPanelSection = footer ? "panel-footer" : "panel-body";
                var panelSectionStyle = footer ? "text-align: center" : "background-color: #f5f5f5; padding: 10px 15px; box-shadow: inset 0px 1px 0px #fff; text-align: center";
                using (Div(@class: classPanelSection, style: panelSectionStyle)) {
                    using (var div = Div(@class: "btn-group")) {
                        // The first and previous buttons are disabled on page 1. On page 2 the
                        // previous link uses Skip=(2-2)*take, which is 0.
                        using (var a = A(url + "Skip=0&Take=" + take.ToString(), @class: "btn btn-default btn-sm" + ((currentPage <= 1) ? " disabled" : ""), style: "font-weight: bold; min-width: 60px")) {
                            Img(@"resources/webalys/_16px/multimedia-70.png", style: "margin-top: -2px");
                        }
                        using (var a = A(url + "Skip=" + ((currentPage - 2) * take).ToString() + "&Take=" + take.ToString(), @class: "btn btn-default btn-sm" + ((currentPage <= 1) ? " disabled" : ""), style: "font-weight: bold; min-width: 60px")) {
                            Img(@"resources/webalys/_16px/multimedia-71.png", style: "margin-top: -2px");
                        }
                    }
                    using (Span(style: "font-size: 12px; color: #ccc; font-weight: bold; text-shadow: 1px 1px 0 #FFFFFF; margin-left: 10px; margin-right: 10px")) {
                        Write(string.Format(ManagerServer.Globalization.Strings.Page_XXX_of_XXX, currentPage.ToString(), numberOfPages.ToString()));
                    }
                    using (var div = Div(@class: "btn-group")) {
                        // The next link starts at currentPage * take. It and the last link are
                        // disabled from the final page on.
                        using (var a = A(url + "Skip=" + ((currentPage) * take).ToString() + "&Take=" + take.ToString(), @class: "btn btn-default btn-sm" + ((currentPage >= numberOfPages) ? " disabled" : ""), style: "font-weight: bold; min-width: 60px")) {
                            Img(@"resources/webalys/_16px/multimedia-74.png", style: "margin-top: -2px");
                        }
                        // Example: total 45 with take 20 gives remainder 5, so the last link is
                        // Skip=40.
                        using (var a = A(url + "Skip=" + (total - remainder).ToString() + "&Take=" + take.ToString(), @class: "btn btn-default btn-sm" + ((currentPage >= numberOfPages) ? " disabled" : ""), style: "font-weight: bold; min-width: 60px")) {
                            Img(@"resources/webalys/_16px/multimedia-75.png", style: "margin-top: -2px");
                        }
                    }
                }
            }
        }

        internal void WriteJson(object o) {
            Write(GetJson(o));
        }

        /// <summary>
        /// Builds JSON by checking the value's type in order: null, bool, string, number, array,
        /// then any other object.
        /// </summary>
        string GetJson(object o) {
            if (o == null) {
                return "null";
            }
            // Booleans are matched before the numeric test and written in lower case, as JSON
            // requires.
            if (o is bool && (bool)o) {
                return "true";
            }
            if (o is bool && !(bool)o) {
                return "false";
            }
            if (o is string) {
                return ((string)o).EncodeJsString();
            }
            // Uses the invariant culture so decimals always use a dot. For example, 1.5 is written
            // as 1.5 and never as 1,5.
            if (o is int || o is long || o is short || o is byte || o is uint || o is ulong || o is ushort || o is sbyte || o is decimal || o is double || o is float) {
                return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Arrays are written element by element, calling this method again for each one, so
            // nested arrays and objects work too.
            if (o is Array) {
                return "[ " + string.Join(", ", ((Array)o).OfType<object>().Select(x => GetJson(x)).ToArray()) + " ]";
            }
            // Any other value is written as an object of its public properties, each value
            // converted by a recursive call. Property names are not escaped.
            return "{ " + string.Join(", ", o.GetType().GetProperties().Select(x =>
                "\"" + x.Name + "\": " + GetJson(x.GetValue(o))
            ).ToArray()) + " }";
        }

        /// <summary>
        /// Sealed and empty, so no derived page can give PUT or DELETE handling a body.
        /// </summary>
        public sealed override void Put() {
        }
        public sealed override void Delete() {
        }
    }
}
