/*
 * Renders the edit form for a custom tax report, with from and until dates, an accounting basis
 * choice and an optional description, each bound by name through data_bind. Before rendering,
 * PreGet fills defaults only for a new record: the Type passed in, the earliest transaction date
 * as start, and today as end.
 */
using HttpFramework.Html;
using ManagerServer.Globalization;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomTaxReports
{
	internal sealed class CustomTaxReportForm : Form<global::Manager.Model.CustomTaxReport>
	{
		/// <summary>
		/// Copied onto new records only; when a Key is set, the stored record keeps its own Type.
		/// </summary>
		public System.Guid Type;

		protected override string Text
		{
			get
			{
				return Strings.TaxReport;
			}
		}

		protected override void PreGet(global::Manager.Model.CustomTaxReport o)
		{
			// Runs only when no Key is set, so editing an existing report never overwrites its
			// saved dates or type.
			if (Key.HasValue.Equals(false))
			{
				var date = this.GetMinTransactionDate();

				o.Type = Type;
				o.From = date;
				o.To = Manager.DateTimeWithTimeZone.Today;
			}
		}

		protected override void InnerGet()
		{
			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.FromDate);

				using (Div("controls"))
					InputDate("From");
			}

			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.Until);

				using (Div("controls"))
					InputDate("To");
			}

			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.Accounting_Method);

				using (Div("controls"))
				{
					// Option values are the enum names from ToString, such as "Accrual" or "Cash",
					// which the binding writes into AccountingBasis.
					using (var select = Select(null, data_bind: "value: AccountingBasis, select2"))
					{
						Option(value: Manager.Model.Enums.AccountingBasis.Accrual.ToString(), text: Strings.Accrual_basis);
						Option(value: Manager.Model.Enums.AccountingBasis.Cash.ToString(), text: Strings.Cash_basis);
					}
				}
			}

			using (Div("form-group"))
			{
				using (Label())
					Write(Strings.Description);

				InputText
				(
					null,
					"form-control input-sm",
					style: "width: 300px",
					placeholder: Strings.Optional,
					data_bind: "value: Description"
				);
			}
		}
	}
}
