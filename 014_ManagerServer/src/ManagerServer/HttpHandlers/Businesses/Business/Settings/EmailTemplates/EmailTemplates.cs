/*
 * Builds the email templates settings table, with one row for each document type whose tab is
 * visible, or whose report is visible in the case of customer statements. Rows come in a fixed
 * order: sales quote, sales invoice, credit note, delivery note, customer statement, purchase
 * order, payslip. GetRows pairs each fixed template key with its stored EmailTemplate, if there is
 * one, to show the subject. It also attaches an EmailTemplateForm that edits the record under that
 * same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Globalization;
using Manager.Model;
using Serialization = Manager.Serialization;
using HttpResponseException = HttpFramework.HttpResponseException;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailTemplates
{
	[NamespaceEntry]
	internal sealed class EmailTemplates : Table
	{
		/// <summary>Gets the title.</summary>
		protected override string GetTitle()
		{
			return Strings.EmailTemplates;
		}

		/// <summary>Gets the columns.</summary>
		protected override Column[] GetColumns()
		{
			return new[]
			{
				new Column { Name = Strings.Type, Type = typeof(int) },
				new Column { Name = Strings.Subject, Type = typeof(string) }
			};
		}

		/// <summary>Gets the rows.</summary>
		protected override IEnumerable<Row> GetRows()
		{
			// Fixed template keys in display order; a type whose tab or report is hidden gets no
			// key and so no row.
			var templates = new List<Guid>();
			ManagerServer.Extensions.Reports.Collection reports = ManagerServer.Extensions.Reports.GetReports(this);
			ManagerServer.Extensions.TabsExtensions.Collection tabs = ManagerServer.Extensions.TabsExtensions.GetTabs(this, true);

			if (tabs.SalesQuotes.Visible)
			{
				templates.Add(Serialization.EmailTemplateSalesQuote);
			}

			if (tabs.SalesInvoices.Visible)
			{
				templates.Add(Serialization.EmailTemplateSalesInvoice);
			}

			if (tabs.CreditNotes.Visible)
			{
				templates.Add(Serialization.EmailTemplateCreditNote);
			}

			if (tabs.DeliveryNotes.Visible)
			{
				templates.Add(Serialization.EmailTemplateDeliveryNote);
			}

			if (reports.CustomerStatements.Visible)
			{
				templates.Add(Serialization.EmailTemplateCustomerStatement);
			}

			if (tabs.PurchaseOrders.Visible)
			{
				templates.Add(Serialization.EmailTemplatePurchaseOrder);
			}

			if (tabs.Payslips.Visible)
			{
				templates.Add(Serialization.EmailTemplatePayslip);
			}

			// Stored templates indexed by Key; ToDictionary throws if two stored templates repeat
			// a key.
			Dictionary<Guid, Manager.Model.EmailTemplate> items = Objects
				.Get(this.FileID.Value)
				.OfType<Manager.Model.EmailTemplate>()
				.ToDictionary(x => x.Key);

			var rows = new Table.Row[templates.Count];

			for (int i = 0; i < rows.Length; i++)
			{
				Guid template = templates[i];
				// The checks below map each of the seven keys added above to its localized label;
				// a key matching none of them would leave the name empty.
				string name = "";

				if (template == Serialization.EmailTemplateCreditNote)
				{
					name = Strings.CreditNote;
				}

				if (template == Serialization.EmailTemplateCustomerStatement)
				{
					name = Strings.CustomerStatement;
				}

				if (template == Serialization.EmailTemplateDeliveryNote)
				{
					name = Strings.DeliveryNote;
				}

				if (template == Serialization.EmailTemplatePayslip)
				{
					name = Strings.Payslip;
				}

				if (template == Serialization.EmailTemplatePurchaseOrder)
				{
					name = Strings.PurchaseOrder;
				}

				if (template == Serialization.EmailTemplateSalesInvoice)
				{
					name = Strings.SalesInvoice;
				}

				if (template == Serialization.EmailTemplateSalesQuote)
				{
					name = Strings.SalesQuote;
				}

				// A template that was never saved still gets a row: a fresh EmailTemplate is used
				// in its place, so the subject cell shows that object's default Subject.
				Manager.Model.EmailTemplate item = new Manager.Model.EmailTemplate();

				if (items.ContainsKey(template))
				{
					item = items[template];
				}

				string subject = item.Subject;

				// Edit opens EmailTemplateForm for the same file, with Key set to the fixed
				// template key that was looked up in items, and with this page as the referrer.
				rows[i] = new Table.Row
				{
					Edit = new EmailTemplateForm
					{
						FileID = this.FileID,
						Key = template,
						Referrer = this.ToReferrer()
					},
					Cells = new[]
					{
						new Table.Cell { Value = name },
						new Table.Cell { Value = subject }
					}
				};
			}

			return rows;
		}
	}
}
