/*
 * Builds the page for entering or editing a cash payment and prepares the record around it. PreGet
 * fills a new payment from the query fields (Date, CashAccount, Payee, Amount, Invoice, Account)
 * or copies an existing payment when Clone is set. InnerGet then writes the inputs, and
 * BeforeCreateOrUpdate runs on the posted payment to assign disbursement ids and a reference
 * number.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Helpers.Forms;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.BankAccounts;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashTransactions
{
	internal class CashPaymentForm : Form<CashPayment>
	{
		/// <summary>
		/// These public fields preset a new payment. PreGet reads them only when Key is null, so on
		/// an edit they have no effect.
		/// </summary>
		public Guid? CashAccount;
		public DateTime? Date;
		public Guid? Invoice;
		public Guid? Account;
		public Guid? Clone;
		public decimal Amount;
		public string Payee;

		protected override string Text { get { return ManagerServer.Globalization.Strings.Payment; } }

		protected override DateTime? GetTransactionDate(CashPayment o)
		{
			return o.Date;
		}

		protected override void PreGet(CashPayment o)
		{
			if (Key == null)
			{
				// Defaults are loaded first so that a clone can replace them below with the source
				// payment's own custom fields.
				o.CustomFields = Manager.Query.CustomFields.GetDefaultCustomFields(Objects, FileID.Value, typeof(CashPayment));
				o.Date = Date ?? DateTimeWithTimeZone.Today;
				o.CashAccount = CashAccount;
				o.Payee = Payee;
				// A new payment starts with exactly one line holding the requested Amount, so the
				// later Invoice and Account steps always have a Lines[0] to write to.
				o.Lines = new[]
				{
					new TransactionLine { Amount = Amount },
				};

				// Cloning runs after the query-field defaults, so it overrides Date, CashAccount
				// and Payee even when those were also given. Each line is copied with Clone() so
				// that editing the copy does not touch the source payment's lines.
				if (Clone != null)
				{
					var cloned = Objects.Get(FileID.Value).OfType<CashPayment>().Single(x => x.Key == Clone.Value);
					o.CashAccount = cloned.CashAccount;
					o.CustomFields = cloned.CustomFields;
					o.Description = cloned.Description;
					o.Date = cloned.Date;
					o.Lines = cloned.Lines.Select(x => x.Clone()).ToArray();
					o.Payee = cloned.Payee;
					// This also sets the form's own CashAccount field to the cloned account, so it
					// no longer holds the query value.
					CashAccount = cloned.CashAccount;
				}

				// These run after cloning, so with both Clone and Invoice set, the invoice lands
				// on the first copied line.
				if (Invoice != null)
					o.Lines[0].Invoice = Invoice.Value;

				if (Account != null)
					o.Lines[0].Account = Account.Value;
			}
			else if (o.Lines == null || o.Lines.Length == 0)
			{
				// An existing payment with no lines gets a one-slot array whose element is null,
				// so Lines is never empty when the form is shown.
				o.Lines = new TransactionLine[1];
			}
		}

		protected override void InnerGet()
		{
			using (Table())
			{
				using (Tr())
				{
					using (Td())
					using (Div(class_: "form-group"))
					{
						using (Label())
							Write(ManagerServer.Globalization.Strings.Date);
						using (Div(class_: "controls"))
							InputDate("Date");
					}
					using (Td(style: "padding-left: 10px"))
					using (Div(class_: "form-group"))
					{
						using (Label())
							Write(ManagerServer.Globalization.Strings.Reference);
						using (Div(class_: "input-group"))
						{
							using (Span(class_: "input-group-addon"))
								Write("#");
							// A blank Reference is allowed here because BeforeCreateOrUpdate fills
							// it with the next number on save.
							InputText(class_: "form-control input-sm", style: "width: 80px; text-align: center", placeholder: ManagerServer.Globalization.Strings.Automatic, bindTo: "value: Reference");
						}
					}
				}
			}
			using (Div(class_: "form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.CashAccount);
				using (Div(class_: "controls"))
					Select2WithAutocomplete("CashAccount", null, "width: 300px", new CashAccountAutocomplete { FileID = FileID }.ToUrl(), ManagerServer.Globalization.Strings.Suspense);
			}
			using (Div(class_: "form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.Payee);
				using (Div(class_: "controls"))
					InputStringAutocomplete("Payee", null, "width: 300px", null, new ContactAutocomplete { FileID = FileID }.ToUrl());
			}
			using (Div(class_: "form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.Description);
				InputText(class_: "form-control input-sm", style: "width: 500px", bindTo: "textInput: Description");
			}
			// The currency expression ties the line amounts to the currency of the selected cash
			// account.
			this.DisplayLines("Lines", FileID, false, true, false, true, true, true, true, true, true, true, false, false, true, true, true, true, false, true, true, true, true, true, false, "CashAccount().currency", true, true, false, true, null);
			// The location picker is shown only when the business has at least one inventory
			// location.
			if (Objects.Get(FileID.Value).OfType<InventoryLocation>().Any())
			{
				using (Div(class_: "form-group"))
				{
					using (Label())
						Write(ManagerServer.Globalization.Strings.Location);
					using (Div(class_: "controls"))
						Select2WithAutocomplete("InventoryLocation", null, "width: 300px", new InventoryLocationAutocomplete { FileID = FileID }.ToUrl(), ManagerServer.Globalization.Strings.UnspecifiedLocation);
				}
			}
			using (Div(class_: "form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.Notes);
				Textarea(class_: "form-control input-sm", style: "width: 400px; height: 100px", resizable: true, bindTo: "value: Notes");
			}
		}

		protected override void BeforeCreateOrUpdate(CashPayment o)
		{
			if (o.Lines != null)
			{
				foreach (var line in o.Lines)
				{
					// Only lines posted to the billable-expenses asset account that lack a
					// disbursement id get a new one. Ids already set are kept, so saving an edit
					// again does not change them.
					if (line.Account == ChartOfAccounts.BillableExpensesAssetAccount && line.Disbursement == null)
						line.Disbursement = Guid.NewGuid();
				}
			}

			// Whitespace counts as empty, so a reference of "  " is replaced by the next cash
			// account reference number.
			if (String.IsNullOrWhiteSpace(o.Reference))
				o.Reference = this.GetNextCashAccountReferenceNumber().ToString();
		}
	}
}
