using HttpFramework;
using Manager.Model;
using System;
using System.Linq;

namespace ManagerServer.Extensions
{
    // A customer's sales invoices with what is still due on each, from the ledger (the fuller SalesInvoices.cs,
    // with its overpayment repair over credit notes and expense claims, stays out of the build).
    public static class SalesInvoices
    {
        public sealed class Item
        {
            public Guid Key;
            public string Reference;
            public decimal BalanceDue;
        }

        public static Item[] GetSalesInvoices(this HttpHandler httpHandler, Guid? customer)
        {
            var objects = httpHandler.Objects.Get(httpHandler.FileID.Value).ToArray();
            return objects.OfType<SalesInvoice>().Where(x => customer == null || x.To == customer.Value)
                .Select(x => new Item { Key = x.Key, Reference = x.Reference ?? "", BalanceDue = Manager.Query.GeneralLedger.GeneralLedger.GetBalanceDue(objects, x) }).ToArray();
        }
    }
}
