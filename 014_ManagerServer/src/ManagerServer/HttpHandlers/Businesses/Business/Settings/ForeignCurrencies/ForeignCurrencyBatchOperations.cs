/*
 * Empty subclass giving BatchOperations the ForeignCurrency model type.
 */
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ForeignCurrencies {
   internal sealed class ForeignCurrencyBatchOperations : BatchOperations<ForeignCurrency> {
   }
}
