/*
 * Empty subclass that binds NakedVueForm to the ForeignCurrency model.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ForeignCurrencies {
   internal sealed class ForeignCurrencyForm : NakedVueForm<ForeignCurrency> {
   }
}
