/*
 * Reclassifies customer receipts as paid by Other when their lines name a different customer or
 * more than one customer. The work runs on a plain GET, which scans all receipts, saves the
 * changed ones and writes their count.
 */
using System.Collections.Generic;
using System.Linq;
using Manager;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
    internal sealed class FixReceipts : BusinessTemplate
    {
        internal override string GetTitle()
        {
            return "Fix";
        }

        protected override void InnerGet2()
        {
            List<Object> results = new List<Object>();

            foreach (var x in ApplicationData.Get(FileID).OfType<Receipt>().ToArray())
            {
                // Only receipts paid by a customer, with a customer set and with lines, are
                // checked.
                if (x.PaidBy == PayerPayeeType.Customer && x.Customer != null && x.Lines != null)
                {
                    var customers = new List<System.Guid>();

                    foreach (var y in x.Lines)
                    {
                        if (y.AccountsReceivableCustomer != null)
                        {
                            customers.Add(y.AccountsReceivableCustomer.Value);
                        }
                    }

                    // Distinct makes repeated lines for the same customer count once. For example,
                    // lines for C and C leave a receipt for customer C unchanged, while lines for
                    // C and D switch it to Other.
                    customers = customers.Distinct().ToList();

                    // Receipts whose lines name no customer are left as they are.
                    if (customers.Count > 0)
                    {
                        if (customers.Count == 1 && x.Customer.Value == customers[0])
                        {
                            // Correct
                        }
                        else
                        {
                            x.PaidBy = PayerPayeeType.Other;

                            results.Add(x);
                        }
                    }
                }
            }

            ApplicationData.Process(FileID, results.ToArray());

            Write("OK - " + results.Count);
        }
    }
}
