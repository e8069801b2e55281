/*
 * Table of payment rules whose only override supplies batch operations bound to the table's
 * FileID.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PaymentRules {
   internal sealed class PaymentRules : NakedTable<PaymentRule> {

      protected override BatchOperations GetBatchOperations() {
         return new PaymentRuleBatchOperations {
            FileID = FileID
         };
      }
   }
}
