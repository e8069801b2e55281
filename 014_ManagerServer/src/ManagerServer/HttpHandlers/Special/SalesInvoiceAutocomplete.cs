/*
 * Lists sales invoices whose To is a customer that is not a form default, as JSON autocomplete
 * entries labelled with the localized word for invoice, then "#" and the reference. FilterBy, when
 * given, keeps one customer's invoices, and Term filters the labels. Results are sorted by label
 * and paged ten at a time, with Page counting from 1. Each entry may show the customer's currency
 * code.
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
    internal sealed partial class SalesInvoiceAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;
        public System.Guid? FilterBy;
        public override void Get()
        {
            Response.ContentType = "text/json";

            System.Guid? baseCurrency = Objects.GetBaseCurrency(FileID.Value);
            var currencies = Manager.Model.Master.Currencies.All.ToDictionary(x => x.Key, x => x.Code);

            var customers = Objects.Get(FileID.Value).OfType<Customer>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key);
            // The customer key is carried in the projection so the FilterBy test and the currency
            // lookup can run after the label is built.
            var query = Objects.Get(FileID.Value).OfType<SalesInvoice>().Where(o => !o.IsFormDefault()).Where(x => x.To != null && customers.ContainsKey(x.To.Value)).Select(x => new
            {
                key = x.Key,
                customer = x.To.Value,
                text = ManagerServer.Globalization.Strings.Invoice + " #" + x.Reference
                
            }).OrderBy(x => x.text).AsEnumerable();

            // The filter runs after sorting, and Where keeps the sorted order.
            if (FilterBy != null)
                query = query.Where(x => x.customer == FilterBy.Value);

            if (!string.IsNullOrWhiteSpace(Term))
                query = query.Where(x => x.text.Search(Term)).ToArray();

            // Materialized, so Count and Take below read the same array: Page 3 starts at match
            // 21.
            query = query.Skip((Page - 1) * 10).ToArray();

            WriteJson(new
            {
                more = query.Count() >= 10,
                items = query.Take(10).Select(x => new
                {
                    key = x.key.ToString(),
                    text = x.text,
                    subtext = baseCurrency != null && customers[x.customer].Currency != null ? currencies[customers[x.customer].Currency ?? baseCurrency.Value] : null
                }).ToArray()
            });
        }
    }
}
