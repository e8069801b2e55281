/*
 * Empty subclass that binds NakedVueForm to the EmailTemplateForPurchaseQuote model.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailTemplates {
   internal sealed class EmailTemplateForPurchaseQuoteForm : NakedVueForm<EmailTemplateForPurchaseQuote> {
   }
}
