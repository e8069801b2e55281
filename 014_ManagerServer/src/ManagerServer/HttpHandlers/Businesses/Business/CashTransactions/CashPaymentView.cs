/*
 * Shows one saved cash payment as read-only view data. It supplies the handlers for its edit and
 * clone actions, and fills in the title, fields, line table, notes and custom fields.
 */
using Manager;
using Serialization = Manager.Serialization;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Helpers.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
	internal class CashPaymentView : View
	{
		protected override string Header { get { return ManagerServer.Globalization.Strings.Payment; } }

		protected override Form GetEditHandler()
		{
			// Edit passes this payment's Key, so the form loads the stored record instead of
			// building a new one.
			return new CashPaymentForm { FileID = FileID, Key = this.Key, Referrer = ToReferrer() };
		}

		protected override Form GetCloneHandler()
		{
			// Clone sets no Key, so the form takes its new-record path and copies this payment.
			// After saving, the referrer points to a payment view of the new key.
			return new CashPaymentForm { FileID = FileID, Clone = this.Key, AppendKeyToReferrer = true, Referrer = new CashPaymentView { FileID = FileID }.ToReferrer() };
		}

		protected override void UpdateViewData(ViewData o)
		{
			var cashPayment = Objects.Get(FileID.Value).OfType<CashPayment>().SingleOrDefault(x => x.Key == this.Key);
			// If no payment has this key, the view data is left as it was.
			if (cashPayment == null)
				return;

			// The table currency starts as the business base currency. A payment with a cash
			// account whose Currency is set uses that currency instead; for example, an account in
			// a foreign currency shows its lines in that currency. With no account, or an account
			// without a currency, the base currency stays. The swap happens only when a base
			// currency exists.
			var baseCurrencyGuid = this.GetBaseCurrencyGuid();

			if (cashPayment.CashAccount != null && baseCurrencyGuid != null)
			{
				var cashAccount = Objects.Get(FileID.Value).OfType<CashAccount>().SingleOrDefault(x => x.Key == cashPayment.CashAccount.Value);
				if (cashAccount != null)
					baseCurrencyGuid = cashAccount.Currency != null ? cashAccount.Currency.Value : baseCurrencyGuid.Value;
			}

			o.title = ManagerServer.Globalization.Strings.Payment;
			o.reference = cashPayment.Reference;
			o.description = cashPayment.Description;
			o.recipient.name = cashPayment.Payee;
			o.fields.Add(new ViewData.Field { label = ManagerServer.Globalization.Strings.Date, text = cashPayment.Date.ToLocalShortDisplayString() });
			// Reference and Notes are added only when they are not blank, so no empty rows appear.
			if (!String.IsNullOrWhiteSpace(cashPayment.Reference))
				o.fields.Add(new ViewData.Field { label = ManagerServer.Globalization.Strings.Reference, text = cashPayment.Reference });
			o.table = new TransactionLines3(Objects, FileID.Value, cashPayment.Lines, null, null, true, false, null, baseCurrencyGuid, false, default(RoundingMethod), 0m, null, null, false, null).GetTable();
			if (!String.IsNullOrWhiteSpace(cashPayment.Notes))
				o.custom_fields.Add(new ViewData.CustomField { label = ManagerServer.Globalization.Strings.Notes, text = cashPayment.Notes });
			o.custom_fields.AddRange(GetCustomFields(Serialization.CashTransaction, cashPayment.CustomFields));
		}
	}
}
