using System;
using System.Collections.Generic;
using System.Linq;
using DotLiquid;
using Newtonsoft.Json.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// A printable sheet of a business (a transaction, or a theme's preview): UpdateViewData fills it,
    /// then it is written plainly or, where Template names a theme (PrintTemplate) of the business,
    /// through that theme's Liquid template over the same data (title, reference, fields, recipient,
    /// table, custom_fields, footers).
    /// </summary>
    public abstract class View : HtmlResource
    {
        /// <summary>The theme the sheet is written with (none: the plain sheet).</summary>
        public Guid? Template;

        protected virtual string Header => GetType().Name;

        protected virtual Form GetEditHandler() => null;

        protected virtual Form GetCloneHandler() => null;

        protected virtual bool CanHaveAttachments() => true;

        /// <summary>The kinds of transaction the sheet offers to be copied into.</summary>
        public sealed class CopyToOptions
        {
            public bool BankTransactions;
            public bool CashTransactions;
        }

        protected virtual CopyToOptions GetCopyToOptions() => null;

        /// <summary>The key of the email template the sheet is sent with (none: not sent).</summary>
        protected virtual Guid? GetGuid() => null;

        /// <summary>The custom fields of the object type with the values the object holds for them.</summary>
        protected IEnumerable<ViewData.CustomField> GetCustomFields(Guid type, Dictionary<Guid, string> values) =>
            Objects.Get(FileID.Value).OfType<Manager.Model.CustomField>().Where(x => x.Type == type && x.DisplayOnView).OrderBy(x => x.Position).ThenBy(x => x.Name)
                .Where(x => values != null && values.TryGetValue(x.Key, out var v) && !string.IsNullOrWhiteSpace(v))
                .Select(x => new ViewData.CustomField { label = x.Name, text = values[x.Key] });

        protected abstract void UpdateViewData(ViewData o);

        public override void Get()
        {
            var o = new ViewData();
            UpdateViewData(o);
            var theme = Template == null ? null : Objects.Get(FileID.Value).OfType<Manager.Model.PrintTemplate>().SingleOrDefault(x => x.Key == Template.Value);
            using (new Template(this, Header))
            {
                using (Div(style: "margin-bottom: 10px"))
                    foreach (var (handler, text) in new[] { (GetEditHandler(), Globalization.Strings.Edit), (GetCloneHandler(), Globalization.Strings.Clone) }.Where(x => x.Item1 != null))
                        using (DefaultLink(handler.ToUrl()))
                            Write(text);
                if (theme == null)
                    o.Write(this);
                else
                    Write(DotLiquid.Template.Parse(theme.Template ?? "").Render(Hash.FromDictionary(Liquid(JObject.FromObject(o)))));
            }
        }

        /// <summary>The sheet's data as the dictionaries and lists Liquid reads.</summary>
        static Dictionary<string, object> Liquid(JObject o) => o.Properties().ToDictionary(x => x.Name, x => Liquid(x.Value));

        static object Liquid(JToken t) => t switch
        {
            JObject o => Liquid(o),
            JArray a => a.Select(Liquid).ToList(),
            JValue v => v.Value,
            _ => null,
        };
    }
}
