/*
 * Shows a customer's uninvoiced billable time entries and disbursements as a checkbox table and,
 * on post, turns the checked rows into a new sales invoice. Each row's checkbox carries an Item
 * serialized with protobuf and base64. Post decodes those values and re-reads each entry or
 * disbursement line from the store. It marks each one invoiced with the new invoice key, writes it
 * back and adds one invoice line per item, then stores the invoice and redirects to its view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices.Generators;
using ManagerServer.Globalization;
using Manager;
using Manager.Model;
using Manager.Model.Enums;
 using ManagerServer.Extensions;
using HttpFramework.Html;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{		
	using HttpFramework;
	using ManagerServer;
	using ProtoBuf;
	using System.IO;

	sealed class NewSalesInvoiceForm : HtmlResource
	{
		/// <summary>
		/// Key of the customer being invoiced, set before ToUrl() by the customer selection form;
		/// Get and Post both filter and look up by it.
		/// </summary>
		public Guid Customer;
		
		public override void Get()
		{
            using (new Template(this, Strings.SalesInvoice))
            {
                using (Form())
				{
					using (Div(null, "panel panel-default"))
					{
						using (Div(null, "panel-heading"))
						{
							using (Span(null, "header"))
							{
								Write(Strings.NewSalesInvoice);
							}
						}
                        // Single throws when no customer has this key, so an unknown customer
                        // fails the request instead of rendering an empty table.
                        var customer = Objects.Get(FileID.Value).OfType<Customer>().Single(x => x.Key == this.Customer);
									   
						// Only this customer's uninvoiced items are listed; both arrays are
						// materialised because each is enumerated more than once below.
						var items = Manager.Query.BillableTime.GetBillableTime(Objects, FileID.Value)
							.Where(x => x.CustomerKey == this.Customer && x.Status == Manager.Query.BillableTime.ItemStatus.Uninvoiced)
							.ToArray();
						var disbursements = Manager.Query.Disbursements.GetDisbursements(Objects, FileID.Value)
							.Where(x => x.CustomerKey == this.Customer && x.Status == Manager.Query.Disbursements.ItemStatus.Uninvoiced)
							.ToArray();

						// Category and staff columns appear only if at least one time entry has a
						// non-blank value; if no entry has a category, that header and every row's
						// category cell are left out.
						var showCategory = items.Any(x => !string.IsNullOrWhiteSpace(x.Category));
						var showStaffMember = items.Any(x => !string.IsNullOrWhiteSpace(x.StaffMember));

						// With nothing to invoice, a placeholder replaces the table, so no submit
						// button is rendered.
						if (!items.Any() && !disbursements.Any())
						{
							using (Div(null, "well", style: "text-align: center; padding: 50px"))
							{
								using (Span(style: "color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff"))
								{
									Write(Strings.Empty);
								}
							}							 
						}
						else
						{
							using (Table(null, "table table-striped"))
							{
                                using (THead())
								{
									using (var row = Tr())
									{
										using (Th(style: "text-align: center"))
										{
											InputCheckbox("checkAll");
										}
										
										using (Th(style: "text-align: center"))
										{
											Write(Strings.Date);
										}
										using (Th(style: "text-align: center; width: 1px"))
										{
											Write(Strings.Type);
										}
										using (Th())
										{								
											Write(Strings.Description);
										}
										if (showCategory)
										{
											using (Th())
											{								
												Write(Strings.Category);
											}
										}
										if (showStaffMember)
										{
											using (Th())
											{								
												Write("Staff Member");
											}
										}
										using (Th(style: "text-align: center"))
										{								
											Write(Strings.Amount);
										}
										using (Th(style: "text-align: center; width: 1px; white-space: nowrap"))
										{								
											Write(Strings.Status);
										}
									}
								}
								
								foreach (var item in items)
								{
									// Post uses only Key and the absence of Disbursement from this
									// value; description and amount are re-read from the stored
									// entry.
									var i = new Item
									{
										Description = item.Description,
										Amount = item.Amount,
										Key = item.Key,
										Date = item.Date
									};

									using (Tr())
									{
                                        using (Td(style: "width: 1px"))
										{
											// Every checked box posts its base64 Item under the
											// shared name Items, which Post reads as
											// FormData.Items.
											InputCheckbox(name: "Items", value: i.ToBase64());
										}
										
										using (Td(style: "width: 1px; white-space: nowrap; text-align: center"))
										{
											Write(item.Date.ToLocalShortDisplayString());
										}
										
										using (Td(style: "text-align: center"))
										{
											Write("Time");
										}
										
										using (Td())
										{
											Write(item.Description);
										}

										if (showCategory)
										{
											using (Td(style: "text-align: center"))
											{
												Write(item.Category);
											}
										}
										
										if (showStaffMember)
										{
											using (Td(style: "text-align: center"))
											{
												Write(item.StaffMember);
											}
										}
										
										using (Td(style: "text-align: right; font-weight: bold; width: 100px"))
										{
											Write(item.Amount.ToLocalString(item.Currency));
										}
										
										using (Td(style: "text-align: center; font-weight: bold; white-space: nowrap"))
										{
											using (Span(null, "label label-danger"))
											{
												Write("Uninvoiced");
											}
										}			
									}
								}
								
								foreach (var disbursement in disbursements)
								{
									// Key holds the owning transaction and Disbursement the line
									// inside it; a non-null Disbursement is how Post tells this
									// row from a time entry.
									var i = new Item
									{
										Description = disbursement.Description,
										Amount = disbursement.Amount,
										Key = disbursement.TransactionKey,
										Disbursement = disbursement.LineKey,
										Date = disbursement.Date
									};

									using (Tr())
									{
										using (Td(style: "width: 1px"))
										{
											InputCheckbox(name: "Items", value: i.ToBase64());
										}
										
										using (Td(style: "width: 1px; white-space: nowrap; text-align: center"))
										{									
											Write(disbursement.Date.ToLocalShortDisplayString());
										}
										
										using (Td(style: "text-align: center"))
										{
											Write("Disbursement");
										}
										
										using (Td())
										{
											Write(disbursement.Description);
										}
										
										// Empty cells keep disbursement rows aligned under the
										// optional Category and Staff Member headers.
										if (showCategory)
										{
											using (Td(style: "text-align: center"))
											{
											}
										}

										if (showStaffMember)
										{
											using (Td(style: "text-align: center"))
											{
											}
										}

										using (Td(style: "text-align: right; font-weight: bold; width: 100px"))
										{
											Write(disbursement.Amount.ToLocalString(disbursement.Currency));
										}
										
										using (Td(style: "text-align: center; font-weight: bold; white-space: nowrap"))
										{
											using (Span(null, "label label-danger"))
											{
												Write("Uninvoiced");
											}
										}			
									}
								}
							}
							
							using (Div(null, "panel-footer"))
							{
								Img("resources/webalys/_32px/interface-1.png", "opacity: 0.1");
                                InputSubmit(@class: "btn btn-primary", style: "font-weight: bold; margin-left: 10px", value: Strings.Create);
							}
						}
					}
				}

                // The assembly version is appended as a query string, so the script URL changes
                // whenever the version does.
                Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());
			    using (Script())
			    {
				    // Clicking checkAll copies its checked state to every Items checkbox,
				    // selecting or clearing all rows at once.
				    Write(@"$(function() {
$('#checkAll').click(function(){ $('input[name=Items]').not(this).prop('checked', this.checked); });
                });");
			    }
			}
		}

		public sealed class FormData
        {
            public string[] Items;
        }
		
		public override void Post()
		{
            // Unchecked checkboxes are not posted, so Items holds only the selected rows' base64
            // values.
            var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);

			// Submitting with nothing checked creates no invoice and reloads this form.
			if (form.Items == null || form.Items.Length == 0)
			{
				Response.RedirectLocation = ToUrl();
				return;
			}

			var customer = Objects.Get(FileID.Value).OfType<Customer>().Single(x => x.Key == this.Customer);
			// Every invoice line gets the tax code of the work-in-progress income control account;
			// when that account is not stored, a new ControlAccount's TaxCode is used.
			var taxCode = (Objects.Get(FileID.Value).OfType<ControlAccount>().SingleOrDefault(x => x.Key == ChartOfAccounts.WorkInProgressIncome) ?? new ControlAccount()).TaxCode;

			var items = new List<TransactionLine>();

			// The invoice key is made first so each invoiced entry and disbursement line can
			// record it before the invoice itself is stored.
			var key = Guid.NewGuid();

			// Read once for all items and not filtered by customer; each item is matched on both
			// transaction key and line key.
			var disbursements = Manager.Query.Disbursements.GetDisbursements(Objects, FileID.Value).ToArray();

            foreach (var item in form.Items.Select(Item.FromBase64))
			{
				if (item.Disbursement != null)
				{
					var transaction = this.Objects.Get(FileID.Value).SingleOrDefault(x => x.Key == item.Key);
					// The stored transaction line is what gets its status changed; the matched
					// disbursement supplies date, description and amount.
					var line = transaction.GetDisbursementRecoverableTransactionLine(item.Disbursement.Value);
					var disbursement = disbursements.FirstOrDefault(x => x.TransactionKey == item.Key && x.LineKey == item.Disbursement.Value);

				    // An item whose line or disbursement can no longer be found, or that is invoiced already, is
				    // skipped quietly and adds no invoice line.
				    if (line != null && disbursement != null && line.DisbursementStatus != DisbursementStatus.Invoiced)
				    {
				        line.DisbursementStatus = DisbursementStatus.Invoiced;
				        line.DisbursementSalesInvoice = key;

				        // The line is changed in place, so the whole parent transaction is written
				        // back to store the new status.
				        this.Objects.Put(FileID.Value, transaction);

				        items.Add(new TransactionLine
				        {
				            Account = Manager.Model.ChartOfAccounts.DisbursementsIncome,
				            Description = disbursement.Date.ToLocalShortDisplayString() + " - " + disbursement.Description,
				            Amount = disbursement.Amount,
				            TaxCode = taxCode
                        });
				    }
				}
				else
				{
					var entry = Objects.Get(FileID.Value).OfType<BillableTimeEntry>().SingleOrDefault(x => x.Key == item.Key);

					// A missing or already invoiced entry is skipped, so a form posted twice does
					// not bill the same time again.
					if (entry != null && entry.Status != BillableTimeStatus.Invoiced)
					{
						entry.Status = BillableTimeStatus.Invoiced;
						entry.SalesInvoice = key;

						Objects.Put(FileID.Value, entry);

						items.Add(new TransactionLine
						{
							Account = ChartOfAccounts.WorkInProgressIncome,
							Description = entry.Date.ToLocalShortDisplayString() + " - " + entry.Description + " (" + entry.GetTimeSpent() + ")",
							Amount = entry.GetAmount(),
							TaxCode = taxCode
						});
					}
				}
			}

			// If every selected item was skipped, Lines is empty and an invoice with no lines is
			// still stored.
			var salesInvoice = new Manager.Model.SalesInvoice
			{
				Key = key,
				To = Customer,
                BillingAddress = customer.BillingAddress,
				IssueDate = DateTimeWithTimeZone.Today,
				Lines = items.ToArray(),
				SalesQuoteNumber = "",
				PurchaseOrderNumber = ""
			};

            // The tax-inclusive flag and the notes come from stored per-file defaults, falling
            // back to a new default object's Value when none is stored.
            salesInvoice.AmountsIncludeTax = (Objects.Get(FileID.Value).OfType<SalesInvoiceAmountsTaxInclusiveDefault>().SingleOrDefault(x => x.Key == Manager.Serialization.SalesInvoiceAmountsTaxInclusiveDefault) ?? new SalesInvoiceAmountsTaxInclusiveDefault()).Value;
            salesInvoice.Notes = (Objects.Get(FileID.Value).OfType<SalesInvoiceDefaultNotes>().SingleOrDefault(x => x.Key == Manager.Serialization.SalesInvoiceDefaultNotes) ?? new SalesInvoiceDefaultNotes()).Value;

            salesInvoice.Reference = this.GetNextSalesInvoiceReferenceNumber().ToString();
			
			Objects.Put(FileID.Value, salesInvoice);
			
			// The view takes FileID as bytes: the UTF-8 of the Guid in "N" format, 32 hex digits
			// without hyphens.
			Response.RedirectLocation = new SalesInvoiceView
			{
				FileID = System.Text.Encoding.UTF8.GetBytes(FileID.Value.ToString("N")),
				Key = salesInvoice.Key
			}.ToUrl();
		}
		
		/// <summary>
		/// Protobuf member numbers fix the encoded form; changing them breaks decoding of values in
		/// pages rendered before the change.
		/// </summary>
		[ProtoContract]
		public sealed class Item
		{
			[ProtoMember(1)]
			public Guid Key;
			
			[ProtoMember(2)]
			public Guid? Disbursement;
			
			[ProtoMember(3)]
			public string Description;
			
			[ProtoMember(4)]
			public decimal Amount;
			
			[ProtoMember(5)]
			public DateTime Date;
			
			/// <summary>
			/// Serializes this Item with protobuf into memory and returns the bytes as base64 text
			/// for a checkbox value.
			/// </summary>
			public string ToBase64()
			{
				using (var stream = new MemoryStream())
				{
					ProtoBuf.Serializer.Serialize(stream, this);

					var bytes = stream.ToArray();

					return Convert.ToBase64String(bytes);
				}
			}
			
			/// <summary>
			/// Inverse of ToBase64; text that is not valid base64 makes Convert.FromBase64String
			/// throw FormatException, failing the whole post.
			/// </summary>
			public static Item FromBase64(string s)
			{
				var bytes = Convert.FromBase64String(s);

				using (var stream = new MemoryStream(bytes))
				{
					return ProtoBuf.Serializer.Deserialize<Item>(stream);
				}
			}
		}
	}
}
