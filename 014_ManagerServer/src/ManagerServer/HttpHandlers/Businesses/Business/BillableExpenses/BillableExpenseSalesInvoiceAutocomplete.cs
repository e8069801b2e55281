/*
 * Serves the business's sales invoices as paged JSON autocomplete suggestions. Get labels each
 * invoice, filters the labels by Term when one is given, skips earlier pages, writes at most ten
 * entries and adds a flag telling the client whether more exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.BillableExpenses
{
    internal sealed class BillableExpenseSalesInvoiceAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;

        public override void Get()
        {
            Response.ContentType = "text/json";
            var results = new List<Tuple<Guid, string>>();
            results.AddRange(Objects.Get(FileID.Value).OfType<SalesInvoice>().Select(x => new Tuple<Guid, string>(
                x.Key, ManagerServer.Globalization.Strings.Invoice + " #" + x.Reference)));
            if (!string.IsNullOrWhiteSpace(Term))
            {
                results = results.Where(x => x.Item2.Search(Term)).ToList();
            }
            // Page counts from 1, so page 2 skips the first 10 matches. A Page of 0 gives a
            // negative count, which Skip treats as skipping nothing.
            results = results.Skip((Page - 1) * 10).ToList();
            // The flag is based on what is left after skipping, before Take cuts the list to ten.
            Write("{ \"more\": " + (results.Count < 10 ? "false" : "true") + ", \"results\": [");
            Write(String.Join(", ", results.Take(10).Select(x => "{ \"id\": \"" 
                + x.Item1.ToString() + "\", \"text\": " + x.Item2.EncodeJsString() + " }").ToArray()));
            Write("]}");
        }
    }
}
