using System;
using System.Globalization;
using System.Linq;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Preferences
{
    /// <summary>
    /// The language and the formats the pages show numbers, dates and times in. Program applies them
    /// to each request (Formats.Apply); each form below stores one of them in the application's store.
    /// </summary>
    static class Formats
    {
        internal static readonly string[] NumberCultures = { "en-US", "de-DE", "fr-FR", "de-CH", "en-IN" };
        internal static readonly string[] DatePatterns = { "dd/MM/yyyy", "MM/dd/yyyy", "yyyy-MM-dd", "dd.MM.yyyy", "d/M/yyyy" };

        internal static void Apply(ObjectStore objects)
        {
            var all = objects.Get(Guid.Empty).ToArray();
            LanguageInfo.UpdateStrings(all.OfType<Language>().SingleOrDefault(x => x.Key == Manager.Serialization.Language)?.Value);
            var culture = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
            var number = all.OfType<NumberFormat>().FirstOrDefault()?.Value;
            if (number != null && NumberCultures.Contains(number))
                culture.NumberFormat = (NumberFormatInfo)CultureInfo.GetCultureInfo(number).NumberFormat.Clone();
            var date = all.OfType<DateFormat>().FirstOrDefault()?.Value;
            if (date != null && DatePatterns.Contains(date))
                culture.DateTimeFormat.ShortDatePattern = date;
            CultureInfo.CurrentCulture = culture;
            var timezone = all.OfType<Timezone>().FirstOrDefault();
            if (timezone != null)
                DateTimeWithTimeZone.BaseUtcOffset = TimeSpan.FromMinutes(timezone.Value);
        }

        /// <summary>The page of one choice: a select of the options (value, text) and an Update button.</summary>
        internal static void WriteForm(HtmlResource page, string title, (string value, string text)[] options, string current)
        {
            using (new Template(page, title))
            using (page.Div(style: "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc"))
            using (page.Form(method: "POST"))
            {
                using (page.Div(null, "page-header", style: "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;"))
                using (page.H3(style: "margin: 0px"))
                    page.Write(title);
                using (page.Div(null, "form-group"))
                using (page.Select(null, "form-control", name: "Value"))
                {
                    foreach (var (value, text) in options)
                        page.Option(value: value, selected: value == current, text: text);
                }
                using (page.Div(null, "form-group", style: "margin-top: 40px; text-align: center"))
                    page.InputSubmit(null, "btn btn-success btn-lg", "font-weight: bold", text: Strings.Update);
            }
        }

        internal static void Store(HtmlResource page, Manager.Model.Object o)
        {
            page.EnsureCurrentUserNotRestricted();
            page.Objects.Put(Guid.Empty, o);
            Apply(page.Objects);
            page.Response.Redirect(new Preferences().ToUrl());
        }
    }

    internal sealed class NumberFormatForm : HtmlResource
    {
        public override void Get() =>
            Formats.WriteForm(this, Strings.NumberFormat,
                Formats.NumberCultures.Select(x => (x, 123456789.00m.ToString("#,##0.00", CultureInfo.GetCultureInfo(x)))).ToArray(),
                Objects.Get(Guid.Empty).OfType<NumberFormat>().FirstOrDefault()?.Value);

        public override void Post() =>
            Formats.Store(this, new NumberFormat { Key = Manager.Serialization.NumberFormat, Value = Request.Form["Value"] });
    }

    internal sealed class DateFormatForm : HtmlResource
    {
        public override void Get() =>
            Formats.WriteForm(this, Strings.DateFormat,
                Formats.DatePatterns.Select(x => (x, DateTimeWithTimeZone.Today.ToString(x, CultureInfo.InvariantCulture))).ToArray(),
                Objects.Get(Guid.Empty).OfType<DateFormat>().FirstOrDefault()?.Value);

        public override void Post() =>
            Formats.Store(this, new DateFormat { Key = Manager.Serialization.DateFormat, Value = Request.Form["Value"] });
    }

    internal sealed class TimezoneForm : HtmlResource
    {
        public override void Get() =>
            Formats.WriteForm(this, "Timezone",
                Enumerable.Range(-24, 53).Select(x => ((x * 30).ToString(CultureInfo.InvariantCulture), DateTimeWithTimeZone.GetOffsetToUtcString(TimeSpan.FromMinutes(x * 30)))).ToArray(),
                ((int)DateTimeWithTimeZone.BaseUtcOffset.TotalMinutes).ToString(CultureInfo.InvariantCulture));

        public override void Post() =>
            Formats.Store(this, new Timezone { Key = Manager.Serialization.Timezone, Value = int.Parse(Request.Form["Value"], CultureInfo.InvariantCulture) });
    }

    /// <summary>Where the data is kept (shown for the Windows edition): a folder typed here becomes the data folder.</summary>
    internal sealed class ChangeFolder : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.ApplicationData))
            using (Form(method: "POST"))
            {
                using (Div(null, "form-group"))
                    InputText(@class: "form-control", name: "Folder", value: Objects.BaseDirectory);
                InputSubmit(null, "btn btn-success", "font-weight: bold", text: Strings.Update);
            }
        }

        public override void Post()
        {
            this.EnsureCurrentUserNotRestricted();
            var folder = Request.Form["Folder"].ToString();
            if (!string.IsNullOrWhiteSpace(folder))
                ApplicationData.BaseDirectory = folder;
            Response.Redirect(new Preferences().ToUrl());
        }
    }
}
