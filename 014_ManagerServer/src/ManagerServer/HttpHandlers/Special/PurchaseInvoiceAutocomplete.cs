/*
 * Lists the purchase invoices of the one supplier given by FilterBy as JSON autocomplete entries
 * labelled with the localized word for invoice, then "#" and the reference. Only invoices whose
 * From is a supplier that is not a form default are kept. Results are sorted by label, filtered by
 * Term, and paged ten at a time with Page counting from 1. Each entry may carry the supplier's
 * currency code as subtext.
 */
using ManagerServer.Extensions;
using Manager;
using Manager.Model;
using Manager.Query;
using System;
using System.Linq;
using System.Web;

namespace ManagerServer.HttpHandlers.Special
{
    internal sealed partial class PurchaseInvoiceAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;
        public System.Guid FilterBy;
        public override void Get()
        {
            Response.ContentType = "text/json";

            System.Guid? baseCurrency = Objects.GetBaseCurrency(FileID.Value);
            var currencies = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);

            // Keyed by supplier Key so invoices can be checked against it and the currency read
            // later by the same key.
            var suppliers = Objects.Get(FileID.Value).OfType<Supplier>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key);

            // Sorting is by label string, so reference "10" sorts before "9" because characters
            // are compared one by one.
            var query = Objects.Get(FileID.Value).OfType<PurchaseInvoice>().Where(o => !o.IsFormDefault()).Where(x => x.From != null && suppliers.ContainsKey(x.From.Value) && x.From.Value == FilterBy).Select(x => new
            {
                key = x.Key,
                customer = x.From.Value,
                text = ManagerServer.Globalization.Strings.Invoice + " #" + x.Reference

            }).OrderBy(x => x.text).ToArray();

            if (!string.IsNullOrWhiteSpace(Term))
                query = query.Where(x => x.text.Search(Term)).ToArray();

            // Each step materializes an array, so Length below counts only the matches from this
            // page onward.
            query = query.Skip((Page - 1) * 10).ToArray();

            WriteJson(new
            {
                more = query.Length >= 10,
                items = query.Take(10).Select(x => new
                {
                    key = x.key.ToString(),
                    text = x.text,
                    subtext = baseCurrency != null && suppliers.ContainsKey(x.customer) && suppliers[x.customer].Currency != null ? currencies[suppliers[x.customer].Currency ?? baseCurrency.Value] : null
                }).ToArray()
            });
        }
    }
}
