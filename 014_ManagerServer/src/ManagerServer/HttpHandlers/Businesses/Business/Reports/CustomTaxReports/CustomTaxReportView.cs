/*
 * Renders a saved custom tax report as an HTML page. It looks up the report by key and, if none
 * matches, redirects to the report list for the same Type. Otherwise it finds the tax report class
 * whose UUID equals Type, sums the tax audit for the report's period into per-tax-code totals
 * flagged as capital or not, and has that class generate the HTML shown inside the page template
 * with edit, print and email buttons.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using static Manager.Query.GeneralLedgerAccounts2;
using ManagerServer.Extensions;

#endregion

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomTaxReports
{
    internal sealed class CustomTaxReportView : HtmlResource
    {
        public Guid Key;

        public Guid Type;

        public override void Get()
        {
            // SingleOrDefault gives null when no report has this key and throws if more than one
            // does.
            var report = Objects.Get(FileID.Value).OfType<CustomTaxReport>().SingleOrDefault(x => x.Key == Key);

            if (report == null)
            {
                Response.Redirect(new CustomTaxReportList {FileID = FileID, Type = Type}.ToUrl());

                return;
            }

            // A transaction is flagged as capital when its account is not in this set.
            var profitAndLossAccounts = new HashSet<Guid>();

            foreach (var x in GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).Where(x => x.IsProfitAndLossAccount).Select(x => x.Key))
            {
                profitAndLossAccounts.Add(x);
            }

            // These two accounts are added so that transactions on them are not flagged as
            // capital.
            profitAndLossAccounts.Add(ChartOfAccounts.InventoryOnHand);
            profitAndLossAccounts.Add(ChartOfAccounts.BillableExpensesAssetAccount);

            // Only classes deriving directly from TaxReport are considered, each created with its
            // parameterless constructor; Single throws unless exactly one has a UUID equal to
            // Type.
            var taxReport = typeof(TaxReport).Assembly.GetTypes().Where(x => x.BaseType == typeof(TaxReport)).Select(x => Activator.CreateInstance(x)).Cast<TaxReport>().Single(x => x.UUID == Type);

            var taxCodes = taxReport.TaxCodesInUse.ToDictionary(x => x.Key, x => x);

            var taxTransactions = new List<TaxTransaction>();

            // Audit lines with no tax code, or with a code this report does not use, are dropped.
            foreach (
                var y in
                TaxAudit.GetTaxAudit(this, report.From, report.To, report.AccountingBasis)
                        .Where(x => x.TaxCodeID.HasValue && taxCodes.ContainsKey(x.TaxCodeID.Value)).ToArray())
            {
                // Sales sums are negated, so a sales base amount sum of -100 is reported as 100.
                taxTransactions.Add(new TaxTransaction
                {
                    TaxCode = taxCodes[y.TaxCodeID.Value],
                    TaxExclusivePurchases = y.Purchases.Sum(x => x.BaseAmount),
                    TaxOnPurchases = y.Purchases.Sum(x => x.BaseTaxAmount),
                    TaxExclusiveSales = y.Sales.Sum(x => x.BaseAmount) * -1,
                    TaxOnSales = y.Sales.Sum(x => x.BaseTaxAmount) * -1,
                    IsCapitalAccount = !profitAndLossAccounts.Contains(y.AccountID)
                });
            }

            var name = Objects.GetBusinessName(FileID.Value);
            // The accrual flag is true only for the accrual basis, and false for any other basis.
            taxReport.GenerateFromTaxSummary(name, report.From, report.To, report.AccountingBasis == AccountingBasis.Accrual, taxTransactions.ToArray());

            using (new Template(this, taxReport.Name))
            {
                using (Div(css: "panel panel-default"))
                {
                    using (Div(css: "panel-heading"))
                    {
                        using (Span(css: "header")) Write(taxReport.Name);
                        Write("&nbsp;&nbsp;");

                        Guid? referrer = ToReferrer();

                        string url = new CustomTaxReportForm {FileID = FileID, Key = Key, Referrer = referrer}.ToUrl();

                        using (A(url, cssClass: "btn btn-sm btn-default", style: "font-weight: bold")) Write(Strings.Edit);

                        Write("&nbsp;");

                        PrintEmailButtons.WritePrintEmailButtons(this, taxReport.Name);
                    }

                    using (Div(css: "panel-body well"))
                    using (Div("printable-content", "panel float-left", "font-size: 12px; padding: 30px")) Write(taxReport.GetHtml());
                }
            }
        }
    }
}
