/*
 * Restores transactions held inside Obsolete72.Obsolete records, which have one property for each
 * transaction kind. On POST, every non-null transaction is given its wrapper's key and queued, and
 * all of them are saved together with Process under the current user's name. The GET side only
 * shows a submit button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
    internal class UndeleteTransactionsBeforeStartDate : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return "UndeleteTransactionsBeforeStartDate";
        }

        protected override void InnerGet2()
        {
            using (Form())
            {
                InputSubmit();
            }
        }

        protected override Task InnerPost()
        {
            var results = new List<Object>();

            // A snapshot array of the obsolete records is scanned. The records themselves are not
            // passed to Process here.
            foreach (var x in ApplicationData.Get(FileID).OfType<Manager.Model.Obsolete.Obsolete72.Obsolete>().ToArray())
            {
                if (x.AmortizationEntry != null)
                {
                    // The restored transaction takes the wrapper's key in place of its own, so it
                    // is saved under that key.
                    x.AmortizationEntry.Key = x.Key;

                    results.Add(x.AmortizationEntry);
                }
                // Each property is checked separately, so a wrapper with several non-null
                // transactions produces several results. The same pattern repeats for every
                // transaction kind below.
                if (x.BillableTime != null)
                {
                    x.BillableTime.Key = x.Key;

                    results.Add(x.BillableTime);
                }
                if (x.CreditNote != null)
                {
                    x.CreditNote.Key = x.Key;

                    results.Add(x.CreditNote);
                }
                if (x.DebitNote != null)
                {
                    x.DebitNote.Key = x.Key;

                    results.Add(x.DebitNote);
                }
                if (x.DepreciationEntry != null)
                {
                    x.DepreciationEntry.Key = x.Key;

                    results.Add(x.DepreciationEntry);
                }
                if (x.ExpenseClaim != null)
                {
                    x.ExpenseClaim.Key = x.Key;

                    results.Add(x.ExpenseClaim);
                }
                if (x.InterAccountTransfer != null)
                {
                    x.InterAccountTransfer.Key = x.Key;

                    results.Add(x.InterAccountTransfer);
                }
                if (x.InventoryTransfer != null)
                {
                    x.InventoryTransfer.Key = x.Key;

                    results.Add(x.InventoryTransfer);
                }
                if (x.InventoryWriteOff != null)
                {
                    x.InventoryWriteOff.Key = x.Key;

                    results.Add(x.InventoryWriteOff);
                }
                if (x.JournalEntry != null)
                {
                    x.JournalEntry.Key = x.Key;

                    results.Add(x.JournalEntry);
                }
                if (x.LatePaymentFee != null)
                {
                    x.LatePaymentFee.Key = x.Key;

                    results.Add(x.LatePaymentFee);
                }
                if (x.Payment != null)
                {
                    x.Payment.Key = x.Key;

                    results.Add(x.Payment);
                }
                if (x.Payslip != null)
                {
                    x.Payslip.Key = x.Key;

                    results.Add(x.Payslip);
                }
                if (x.Receipt != null)
                {
                    x.Receipt.Key = x.Key;

                    results.Add(x.Receipt);
                }
                if (x.WithholdingTaxReceipt != null)
                {
                    x.WithholdingTaxReceipt.Key = x.Key;

                    results.Add(x.WithholdingTaxReceipt);
                }
            }

            // All restored transactions go to Process in one call. Each one comes from a separate
            // property, so results holds no repeated object.
            ApplicationData.Process(FileID, results.ToArray(), userName: GetUserName());

            // The count is of restored transactions, not of wrapper records.
            Write("Done - " + results.Count);

            return Task.CompletedTask;
        }
    }
}
