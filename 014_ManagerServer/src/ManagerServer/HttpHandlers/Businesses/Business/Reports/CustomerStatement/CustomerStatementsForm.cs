/*
 * Form that picks a customer statement type and a date range, then redirects to the matching
 * statement table. On GET it defaults to unpaid invoices up to today. On POST it checks the dates
 * that type needs and either redirects or renders the form again.
 */
using Manager;
using ManagerServer.Globalization;
using ManagerServer.Extensions;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomerStatement
{
	internal sealed class CustomerStatementsForm : SimpleForm<CustomerStatementsForm.FormData>
	{
		public sealed class FormData
		{
			public StatementType StatementType = StatementType.UnpaidInvoices;
			public DateTime? From;
			public DateTime? To;
		}

		public enum StatementType
		{
			UnpaidInvoices,
			Transactions,
		}

		protected override string Text
		{
			get
			{
				return Strings.CustomerStatements;
			}
		}

		/// <summary>
		/// Sets the defaults for first display; From stays empty.
		/// </summary>
		protected override void PreGet(FormData o)
		{
			o.StatementType = StatementType.UnpaidInvoices;
			o.To = DateTimeWithTimeZone.Today;
		}

		protected override void InnerGet()
		{
			using (var fields = Div(null, "form-group"))
			{
				using (Label())
				{
					Write(Strings.StatementType);
				}
				using (Div(null, "controls"))
				{
					// Option values are the enum member names, and the visibility binding on the
					// From group compares against the same text, so renaming a member affects
					// both.
					using (Select(style: "width: 200px", data_bind: "value: StatementType, select2"))
					{
						Option(null, null, null, StatementType.UnpaidInvoices.ToString(), null, Strings.UnpaidInvoices);
						Option(null, null, null, StatementType.Transactions.ToString(), null, Strings.Transactions);
					}
				}
			}

			// The From field shows only while Transactions is selected, since the unpaid-invoices
			// redirect never passes From on.
			using (var fields = Div(null, "form-group", null, "visible: (StatementType() == '" + StatementType.Transactions.ToString() + "')"))
			{
				using (Label())
				{
					Write(Strings.FromDate);
				}
				using (Div(null, "controls"))
				{
					InputDate("From");
				}
			}

			using (var fields = Div(null, "form-group"))
			{
				using (Label())
				{
					Write(Strings.Until);
				}
				using (Div(null, "controls"))
				{
					InputDate("To");
				}
			}
		}

		protected override void Post(FormData form)
		{
			if (form.StatementType == StatementType.UnpaidInvoices)
			{
				// Unpaid invoices need only an end date; without one the form is shown again.
				if (!form.To.HasValue)
				{
					Get();
					return;
				}
				Response.Redirect(new CustomerStatementsUnpaidInvoices()
				{
					FileID = FileID,
					To = form.To.Value,
				}.ToUrl());
			}

			// For unpaid invoices this check fails after the first redirect, so at most one
			// redirect is issued.
			if (form.StatementType == StatementType.Transactions)
			{
				// A transaction statement needs a start and an end date; without both the form is
				// shown again with no redirect.
				if (!form.From.HasValue || !form.To.HasValue)
				{
					Get();
					return;
				}
				Response.Redirect(new CustomerStatementsTransactions()
				{
					FileID = FileID,
					From = form.From.Value,
					To = form.To.Value,
				}.ToUrl());
			}
		}
	}
}
