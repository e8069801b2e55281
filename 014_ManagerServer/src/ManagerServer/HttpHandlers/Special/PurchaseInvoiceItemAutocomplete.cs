/*
 * Builds JSON autocomplete entries for purchase invoice lines from active inventory items and from
 * active non-inventory items marked as purchase items. When FreightIn is set and at least one
 * inventory item is present, a built-in freight-in inventory item is added as well. The list is
 * filtered by Term on ToString, sorted by ToString, and paged ten at a time. Each entry gets line
 * defaults (description, account name, tax code, tracking code, unit price) from private helpers
 * that branch on the two item types. Every helper except GetTrackingCode throws for any other
 * type.
 */
using ManagerServer.Extensions;
using Manager;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Model.Master;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ManagerServer.HttpHandlers.Special
{
    internal sealed partial class PurchaseInvoiceItemAutocomplete : HtmlResource
    {
        public string Term;
        public int Page;
        public bool FreightIn;
        public override void Get()
        {
            Response.ContentType = "text/json";

            // Account key to name; GetAccount uses it to turn an item's account key into a display
            // name.
            var accounts = GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).ToDictionary(x => x.Key, x => x.Name);
            // Uses the common base type so both item kinds share one list, one search and one
            // sort.
            var items = new List<Manager.Model.Object>();
            items.AddRange(Objects.Get(FileID.Value).OfType<InventoryItem>().Where(x => x.Inactive == false));
            items.AddRange(Objects.Get(FileID.Value).OfType<NonInventoryItem>().Where(x => x.IsPurchaseItem == true && x.Inactive == false));

            if (FreightIn)
            {
                // Added before the Term filter and the sort, so the freight item is searched and
                // placed like any other item.
                if (items.Any(x => x is InventoryItem))
                    items.Add(new InventoryItem() { Key = InBuiltInventoryItems.FreightIn, Name = ManagerServer.Globalization.Strings.FreightIn }); // We can still have a freight in even if have no inv items, since can use non inv freight in items
            }

            if (!string.IsNullOrWhiteSpace(Term))
                items = items.Where(x => x.ToString().Search(Term)).ToList();

            // Sorting by ToString matches the text sent to the client; Page 2 skips the first ten.
            var query = items.OrderBy(x => x.ToString()).Skip((Page - 1) * 10);

            WriteJson(new
            {
                more = query.Count() >= 10,
                items = query.Take(10).Select(x => new
                {
                    key = x.Key.ToString(),
                    text = x.ToString(), // Must use ToString for Javascript interop
                    description = GetDescription(x),
                    account = GetAccount(x, accounts),
                    taxCode = GetTaxCode(x),
                    trackingCode = GetTrackingCode(x),
                    unitPrice = GetUnitPrice(x)
                }).ToArray()
            });
        }

        /// <summary>
        /// Returns the item's description, or an empty string when it is null.
        /// </summary>
        private string GetDescription(Manager.Model.Object o)
        {
            if (o is InventoryItem)
                return ((InventoryItem)o).Description ?? string.Empty;
            if (o is NonInventoryItem)
                return ((NonInventoryItem)o).Description ?? string.Empty;
            throw new Exception();
        }

        /// <summary>
        /// Inventory items give their TaxCode; non-inventory items give PurchaseTaxCode, their
        /// purchase-side code.
        /// </summary>
        private string GetTaxCode(Manager.Model.Object o)
        {
            if (o is InventoryItem)
                return ((InventoryItem)o).TaxCode.ToString();
            if (o is NonInventoryItem)
                return ((NonInventoryItem)o).PurchaseTaxCode.ToString();
            throw new Exception();
        }

        /// <summary>
        /// Both kinds give PurchasePrice, formatted by ToNumberString.
        /// </summary>
        private string GetUnitPrice(Manager.Model.Object o)
        {
            if (o is InventoryItem)
                return ((InventoryItem)o).PurchasePrice.ToNumberString();
            if (o is NonInventoryItem)
                return ((NonInventoryItem)o).PurchasePrice.ToNumberString();
            throw new Exception();
        }

        /// <summary>
        /// Inventory items use the key from GetAssetAccount; non-inventory items use
        /// PurchaseAccount, or ChartOfAccounts.Suspense when it is null. Any key missing from the
        /// accounts dictionary returns the localized Suspense label instead of a name.
        /// </summary>
        private string GetAccount(Manager.Model.Object o, Dictionary<Guid, string> accounts)
        {
            if (o is InventoryItem)
            {
                Guid account = ((InventoryItem)o).GetAssetAccount();
                if (accounts.ContainsKey(account))
                    return accounts[account];
                else
                    return ManagerServer.Globalization.Strings.Suspense;
            }
            if (o is NonInventoryItem)
            {
                Guid account = ((NonInventoryItem)o).PurchaseAccount ?? Manager.Model.ChartOfAccounts.Suspense;
                if (accounts.ContainsKey(account))
                    return accounts[account];
                else
                    return ManagerServer.Globalization.Strings.Suspense;
            }
            throw new Exception();
        }

        /// <summary>
        /// Unlike the other helpers, this returns an empty string for any other type instead of
        /// throwing.
        /// </summary>
        private string GetTrackingCode(Manager.Model.Object o)
        {
            if (o is NonInventoryItem)
                return ((NonInventoryItem)o).TrackingCode.ToString();
            else if (o is InventoryItem)
                return ((InventoryItem)o).TrackingCode.ToString();
            else
                return string.Empty;
        }
    }
}
