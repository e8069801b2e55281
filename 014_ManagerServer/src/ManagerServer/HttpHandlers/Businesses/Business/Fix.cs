/*
 * Flags receipts marked as paid by a customer whose accounts-receivable lines name a different
 * customer, or more than one customer. Each such receipt has PaidBy switched to Other. All changed
 * receipts go to ApplicationData.Process in one batch, and the response reports how many were
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business {
   internal sealed class Fix : BusinessTemplate {

      internal override string GetTitle() {
         return "Fix";
      }

      protected override void InnerGet2() {
         List<Manager.Model.Object> changed = new();
         foreach(Receipt receipt in ApplicationData.Get(FileID).OfType<Receipt>().ToArray())
            if(receipt.PaidBy == PayerPayeeType.Customer && receipt.Customer.HasValue && receipt.Lines != null) {
               List<Guid> customers = new();
               foreach(Receipt.Line line in receipt.Lines)
                  if(line.AccountsReceivableCustomer.HasValue)
                     customers.Add(line.AccountsReceivableCustomer.Value);
               customers = customers.Distinct().ToList();
               if(customers.Count != 0)
                  if(customers.Count != 1 || receipt.Customer.Value != customers[0]) {
                     receipt.PaidBy = PayerPayeeType.Other;
                     changed.Add(receipt);
                  }
            }
         ApplicationData.Process(FileID, changed.ToArray(), null, null);
         Write("OK - " + changed.Count);
      }
   }
}
