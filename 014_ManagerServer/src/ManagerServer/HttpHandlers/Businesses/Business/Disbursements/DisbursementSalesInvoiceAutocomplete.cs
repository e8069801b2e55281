using HttpFramework;
using Manager;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Disbursements
{
    /// <summary>
    /// Resource that supplies autocomplete results for sales invoice containing disbursements income in JSON format.
    /// </summary>
    sealed class DisbursementSalesInvoiceAutocomplete
        : HtmlResource
    {
        /// <summary>
        /// The search term supplied by the user.
        /// </summary>
        public string Term;

        /// <summary>
        /// The page index of results.
        /// </summary>
        public int Page;

        /// <summary>
        /// Handles GET requests to the resource.
        /// </summary>
        public override void Get()
        {
            Response.ContentType = "text/json";

            var debtors = Objects.Get(FileID.Value).OfType<Customer>().ToDictionary(x => x.Key);
            // Only invoices with at least one disbursements income line are offered; the customer
            // name is appended only when the invoice's customer still exists.
            var objects = new List<Tuple<Guid, string>>(Objects.Get(FileID.Value).OfType<SalesInvoice>().Where(x => x.Lines != null && x.Lines.Any(y => y.Account == ChartOfAccounts.DisbursementsIncome)).Select(x => new Tuple<Guid, string>(x.Key, (Strings.SalesInvoice + " #" + x.Reference) + (x.To != null && debtors.ContainsKey(x.To.Value) ? " to " + debtors[x.To.Value].Name : ""))));
            if (!string.IsNullOrWhiteSpace(Term))
            {
                // Filtering runs on the display text, so the term can match the invoice reference
                // or the customer name.
                objects = objects.Where(x => x.Item2.Contains(Term, StringComparison.CurrentCultureIgnoreCase)).ToList();
            }

            // Get the objects specific to this page.
            objects = objects.Skip((Page - 1) * 10).ToList();

            Write("{ \"more\": ");
            // At least 10 remaining gives "more": true, even when exactly 10 remain and no further
            // page exists.
            Write(objects.Count < 10 ? "false" : "true");
            Write(", \"results\": [");
            Write(string.Join(", ", objects.Take(10).Select(x => "{ \"id\": \"" + x.Item1.ToString() + "\", \"text\": " + x.Item2.EncodeJsString() + " }").ToArray()));
            Write("]}");
        }
    }
}
