/*
 * Empty subclass giving BatchOperations the PaymentRule model type.
 */
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PaymentRules {
   internal sealed class PaymentRuleBatchOperations : BatchOperations<PaymentRule> {
   }
}
