using System;
using System.Collections.Generic;
using System.Linq;

using Manager.Model;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// Extension methods that enable query based sales order access.
    /// </summary>
    public static class SalesOrders
    {
        /// <summary>
        /// Item instance that represents a sales order status as it is currently at hand.
        /// </summary>
        public sealed class Item
        {
            /// <summary>
            /// The absolute map reference between the respective client's and the server copy of the instance.
            /// </summary>
            public Guid Key;

            /// <summary>
            /// The entry date.
            /// </summary>
            public DateTime? Date;

            /// <summary>
            /// Human-readable alpha-numeric textual reference unique and meaningful within the file alone.
            /// </summary>
            public string Reference;

            /// <summary>
            /// Customer Account.
            /// </summary>
            public Guid? CustomerID;

            /// <summary>
            /// Customer Name.
            /// </summary>
            public string CustomerName;

            /// <summary>
            /// Total amount of the order.
            /// </summary>
            public decimal TotalAmount;

            /// <summary>
            /// Free-format textual context descriptive of the sales order.
            /// </summary>
            public string Description;

            /// <summary>
            /// The currency of the order.
            /// </summary>
            public Guid? Currency;

            /// <summary>
            /// The set of all custom fields defined by the user for this object.
            /// </summary>
            public Dictionary<Guid, string> CustomFields;
        }

        /// <summary>
        /// Get the sales orders.
        /// </summary>
        /// <param name="httpHandler">The http connection.</param>
        /// <returns>Returns instances that represent all sales order instances in the model.</returns>
        public static Item[] GetSalesOrders(this HttpHandler httpHandler)
        {
            var objects = httpHandler.GetEntityObjects();
            // Orders are listed newest first, with the ordering done by Date.
            var orders =
                objects
                .OfType<SalesOrder>()
                .OrderByDescending(x => x.Date)
                .ToArray();

            // The display name is "Code - Name" when a code is set and just the name otherwise, so
            // code "C1" and name "Acme" give "C1 - Acme".
            var customers =
                objects
                .OfType<Customer>()
                .ToDictionary(x => x.Key, x => (!string.IsNullOrWhiteSpace(x.Code) ? x.Code + " - " : "") + x.Name);

            // ToDictionary throws if two customers share a Key.
            var customerCurrencies =
                objects
                .OfType<Customer>()
                .ToDictionary(x => x.Key, x => x.Currency);

            // FileID must have a value, or .Value throws here.
            var context = Manager.Query.GeneralLedgerContext.GetGeneralLedgerContext(httpHandler.Objects, httpHandler.FileID.Value);

            return
                orders
                .Select(x => new Item
                {
                    Key = x.Key,
                    CustomerID = x.Customer,
                    CustomFields = x.CustomFields,
                    Description = x.Summary,
                    CustomerName = x.Customer.HasValue && customers.ContainsKey(x.Customer.Value) ? customers[x.Customer.Value] : null,
                    Currency = context.BaseCurrency.HasValue && x.Customer.HasValue && customerCurrencies.ContainsKey(x.Customer.Value) ? customerCurrencies[x.Customer.Value] : context.BaseCurrency,
                    Reference = x.Reference,
                    Date = x.Date,
                    TotalAmount = x.GetLinesAsTransactions(context).Sum(y => y.TransactionAmount)
                })
                .ToArray();
        }
    }
}
