/*
 * Empty subclass giving BatchOperations its type argument, Manager.Model.ExchangeRates.
 */
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates {
   internal sealed class ExchangeRateBatchOperations : BatchOperations<Manager.Model.ExchangeRates> {
   }
}
