/*
 * Collects the settings for a supplier statement and sends the browser to the matching report.
 * PreGet seeds default values before the form renders, and InnerGet draws the fields. Post reads
 * the submitted values and redirects to a report carrying FileID and the dates. If a date that
 * report needs is missing, Post calls Get to show the form again instead.
 */
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.SupplierStatement
{
	internal sealed class SupplierStatementsForm : SimpleForm<SupplierStatementsForm.FormData>
	{
		public enum StatementType
		{
			UnpaidInvoices,
			Transactions
		}

		public sealed class FormData
		{
			public StatementType StatementType;
			public DateTime? From;
			public DateTime? To;
		}

		protected override string Text => Strings.SupplierStatement;

		/// <summary>
		/// Defaults to the unpaid-invoices statement ending today. From stays null, so a
		/// Transactions post only redirects once the user fills it in.
		/// </summary>
		protected override void PreGet(FormData o)
		{
			o.StatementType = StatementType.UnpaidInvoices;
			o.To = DateTimeWithTimeZone.Today;
		}

		protected override void InnerGet()
		{
			using (Div("form-group"))
			{
				using (Label()) Write(Strings.StatementType);
				using (Div("controls"))
				{
					using (var ins = Select(null, "value: StatementType, select2", WrapNoWrap)) {
						Option(StatementType.UnpaidInvoices.ToString(), Strings.UnpaidInvoices);
						Option(StatementType.Transactions.ToString(), Strings.Transactions);
					}
				}
			}
			// The From field is shown only while the client-side StatementType() value equals the
			// string name of the Transactions enum member, because the unpaid-invoices report has
			// no start date.
			using (Div("form-group").DataCondition($"StatementType() == '{StatementType.Transactions.ToString()}'"))
			{
				using (Label()) Write(Strings.FromDate);
				using (Div("controls")) InputDate(nameof(FormData.From));
			}
			using (Div("form-group"))
			{
				using (Label()) Write(Strings.Until);
				using (Div("controls")) InputDate(nameof(FormData.To));
			}
		}

		protected override void Post(FormData form)
		{
			// Each statement type matches at most one branch. UnpaidInvoices needs only To, while
			// Transactions needs both From and To before it redirects.
			if (form.StatementType == StatementType.UnpaidInvoices)
			{
				if (!form.To.HasValue) Get();
				else Response.Redirect(new SupplierStatementsUnpaidInvoices() { FileID = FileID, To = form.To.Value }.ToUrl());
			}
			if (form.StatementType == StatementType.Transactions)
			{
				if (!form.From.HasValue || !form.To.HasValue) Get();
				else Response.Redirect(new SupplierStatementsTransactions()
				{
					FileID = FileID,
					From = form.From.Value,
					To = form.To.Value
				}.ToUrl());
			}
		}
	}
}
