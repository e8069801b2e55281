/*
 * Lists recurring sales invoices, excluding form defaults, in order of next issue date, one row
 * per item with an edit link to RecurringSalesInvoiceForm. Customer names come from a dictionary
 * of non-default customers built once before the loop.
 */
using ManagerServer.Extensions;
using HttpFramework;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringSalesInvoices
{
    [NamespaceEntry]
    internal sealed class RecurringSalesInvoices : Table
    {
        protected override string GetTitle()
        {
            return Strings.RecurringSalesInvoices;
        }

        protected override TitleButton[] GetPrimaryButtons()
        {
            return new TitleButton[]
            {
                new TitleButton { Name = Strings.NewRecurringSalesInvoice, HttpHandler = new RecurringSalesInvoiceForm { FileID = this.FileID, Referrer = this.ToReferrer() } }
            };
        }

        protected override Column[] GetColumns()
        {
            return new Column[]
            {
                new Column { Name = Strings.Customer },
                new Column { Name = Strings.Description, IsOptional = true },
                new Column { Name = Strings.NextIssueDate, Type = typeof(DateTime) },
                new Column { Name = Strings.Interval, Type = typeof(int) }
            };
        }

        protected override IEnumerable<Row> GetRows()
        {
            // ToDictionary throws if two customers share a Key.
            var customersByKey = this.Objects.Get(this.FileID.Value).OfType<Customer>().Where(o => !o.IsFormDefault())
                .ToDictionary(x => x.Key);
            var items = this.Objects.Get(this.FileID.Value).OfType<RecurringSalesInvoice>().Where(o => !o.IsFormDefault())
                .OrderBy(x => x.NextInvoice).ToArray();
            var rows = new Row[items.Length];
            for (var i = 0; i < rows.Length; i++)
            {
                var item = items[i];
                rows[i] = new Row();
                rows[i].Edit = new RecurringSalesInvoiceForm { FileID = this.FileID, Key = item.Key, Referrer = this.ToReferrer() };
                // Four cells, one per column from GetColumns and in the same order. The customer
                // cell stays empty when To is null or points to a customer missing from the
                // lookup.
                rows[i].Cells = new Cell[]
                {
                    new Cell(),
                    new Cell(),
                    new Cell(),
                    new Cell()
                };
                // Any PeriodType other than Weeks is shown as months.
                var periodString = Strings.Months;
                if (item.PeriodType == Period.Weeks)
                {
                    periodString = Strings.Weeks;
                }

                if (item.To.HasValue && customersByKey.ContainsKey(item.To.Value))
                {
                    rows[i].Cells[0].Value = customersByKey[item.To.Value].Name;
                }
                rows[i].Cells[1].Value = item.InvoiceSummary;
                rows[i].Cells[2].Value = item.NextInvoice;
                // A missing PeriodNumber counts as 1. For example, PeriodNumber null with Weeks
                // joins Every, 1 and the weeks text with spaces. PeriodNumber 3 with Months gives
                // Every 3 followed by the months text.
                rows[i].Cells[3].Value = Strings.Every + " " + (item.PeriodNumber ?? 1) + " " + periodString;
            }

            return rows;
        }
    }
}
