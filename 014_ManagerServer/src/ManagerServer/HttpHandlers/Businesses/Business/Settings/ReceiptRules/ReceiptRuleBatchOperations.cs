/*
 * Empty subclass giving BatchOperations the ReceiptRule model type.
 */
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ReceiptRules {
   internal sealed class ReceiptRuleBatchOperations : BatchOperations<ReceiptRule> {
   }
}
