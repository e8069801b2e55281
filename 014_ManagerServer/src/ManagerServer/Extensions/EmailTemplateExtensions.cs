/*
 * Returns the email template stored under the given type key in the current file, or a new blank
 * template if there is none. When the subject is blank, a localized default subject is filled in
 * for the seven known template types.
 */
using System;
using System.Linq;
using Model = Manager.Model;
using Globalization = ManagerServer.Globalization;
using Manager;
using Serialization = Manager.Serialization;

namespace ManagerServer.Extensions
{
	public static class EmailTemplateExtensions
	{
		public static Model.EmailTemplate GetEmailTemplate(this HttpHandler httpHandler, Guid type)
		{
			// SingleOrDefault throws if more than one template has this key.
			var actual = httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<Model.EmailTemplate>().SingleOrDefault(x => x.Key == type) ?? new Model.EmailTemplate();
			// A stored non-blank subject is kept as is. A type key that matches none of the known
			// types leaves the subject blank.
			if (string.IsNullOrWhiteSpace(actual.Subject))
			{
				if (type == Serialization.EmailTemplateCreditNote)
					actual.Subject = Globalization.Strings.CreditNote;
				if (type == Serialization.EmailTemplateCustomerStatement)
					actual.Subject = Globalization.Strings.CustomerStatement;
				if (type == Serialization.EmailTemplateDeliveryNote)
					actual.Subject = Globalization.Strings.DeliveryNote;
				if (type == Serialization.EmailTemplatePayslip)
					actual.Subject = Globalization.Strings.Payslip;
				if (type == Serialization.EmailTemplatePurchaseOrder)
					actual.Subject = Globalization.Strings.PurchaseOrder;
				if (type == Serialization.EmailTemplateSalesInvoice)
					actual.Subject = Globalization.Strings.SalesInvoice;
				if (type == Serialization.EmailTemplateSalesQuote)
					actual.Subject = Globalization.Strings.SalesQuote;
			}
			return actual;
		}
	}
}
