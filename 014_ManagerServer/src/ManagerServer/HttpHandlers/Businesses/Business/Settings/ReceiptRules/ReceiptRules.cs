/*
 * Table of receipt rules whose only override supplies batch operations bound to the table's
 * FileID.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ReceiptRules {
   internal sealed class ReceiptRules : NakedTable<ReceiptRule> {

      protected override BatchOperations GetBatchOperations() {
         return new ReceiptRuleBatchOperations {
            FileID = FileID
         };
      }
   }
}
