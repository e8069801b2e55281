/*
 * Builds the Form Defaults settings table, with one row for each record or document type whose tab
 * is currently visible. GetRows reads tab visibility once and then walks a fixed chain of checks,
 * appending rows as it goes, so the table keeps the order of those checks rather than alphabetical
 * order. Each row opens that type's usual edit form with the current FileID and, as Key, the Guid
 * that GetGuidByType returns for the matching model type. Four tabs contribute a second row for
 * their recurring variant.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.FormDefaults
{
	// The business pages by their namespace (the Businesses page would stand in its place).
	using Businesses = ManagerServer.HttpHandlers.Businesses;

	/// <summary>
	/// A table with a single name column. Rows set only Cells and Edit, never View, so editing is
	/// the only action a row offers.
	/// </summary>
	[NamespaceEntry]
	sealed class FormDefaults : Table
	{
		protected override string GetTitle() => Globalization.Strings.FormDefaults;

		/// <summary>
		/// The single column is keyed "name", and every row built below supplies exactly one Cell
		/// to fill it.
		/// </summary>
		protected override Column[] GetColumns()
		{
			return new Column[]
			{
				new Column("name")
				{
					Name = Globalization.Strings.Name
				}
			};
		}

		/// <summary>
		/// Returns a List rather than a fixed array because the row count depends on which tabs are
		/// visible. With no visible tab the list comes back empty.
		/// </summary>
		protected override IEnumerable<Row> GetRows()
		{
			// Visibility is read once here, and every check below uses this same tabs object, so a
			// row appears only when its tab's Visible flag is set.
			var tabs = this.GetTabs(true);

			var rows = new List<Row>();

			// The bank and cash accounts tab adds two rows, bank account then cash account, each
			// with its own form and its own type key.
			if(tabs.BankAndCashAccounts.Visible)
			{
				// Key is computed from the BankAccount type with GetGuidByType rather than taken
				// from any listed object; every row below follows the same pattern with its own
				// model type.
				rows.Add
				(
					new Row()
					{
						Cells =
						[
							new Cell
							{
								Value = Globalization.Strings.BankAccount
							}
						],
						Edit = new Businesses.Business.BankAccounts.BankAccountForm
						{
							FileID = FileID,
							Key = typeof(BankAccount).GetGuidByType()
						}
					}
				);

				// The cash account form comes from the BankAndCashAccounts namespace, while the
				// bank account form above comes from BankAccounts.
				rows.Add
				(
					new Row()
					{
						Cells =
						[
							new Cell
							{
								Value = Globalization.Strings.CashAccount
							}
						],
						Edit = new Businesses.Business.BankAndCashAccounts.CashAccountForm
						{
							FileID = FileID,
							Key = typeof(CashAccount).GetGuidByType()
						}
					}
				);
			}

			// The Receipt row takes its key from the BankReceipt type and opens ReceiptForm.
			if(tabs.Receipts.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Receipt
						}
					],
					Edit = new Businesses.Business.Receipts.ReceiptForm
					{
						FileID = FileID,
						Key = typeof(BankReceipt).GetGuidByType()
					}
				});
			}

			// The Payment row takes its key from the BankPayment type and opens PaymentForm.
			if(tabs.Payments.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Payment
						}
					],
					Edit = new Businesses.Business.Payments.PaymentForm
					{
						FileID = FileID,
						Key = typeof(BankPayment).GetGuidByType()
					}
				});
			}

			// The inter-account transfer row depends only on its own tab, independent of the bank
			// and cash tab above.
			if(tabs.InterAccountTransfers.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.InterAccountTransfer
						}
					],
					Edit = new Businesses.Business.InterAccountTransfers.InterAccountTransferForm
					{
						FileID = FileID,
						Key = typeof(InterAccountTransfer).GetGuidByType()
					}
				});
			}

			if(tabs.ExpenseClaims.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.ExpenseClaim
						}
					],
					Edit = new Businesses.Business.ExpenseClaims.ExpenseClaimForm
					{
						FileID = FileID,
						Key = typeof(ExpenseClaim).GetGuidByType()
					}
				});
			}

			// Customer defaults come before the sales documents, keeping the order in which the
			// checks are written.
			if(tabs.Customers.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Customer
						}
					],
					Edit = new Businesses.Business.Customers.CustomerForm
					{
						FileID = FileID,
						Key = typeof(Customer).GetGuidByType()
					}
				});
			}

			if(tabs.SalesQuotes.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.SalesQuote
						}
					],
					Edit = new Businesses.Business.SalesQuotes.SalesQuoteForm
					{
						FileID = FileID,
						Key = typeof(SalesQuote).GetGuidByType()
					}
				});
			}

			if(tabs.SalesOrders.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.SalesOrder
						}
					],
					Edit = new Businesses.Business.SalesOrders.SalesOrderForm
					{
						FileID = FileID,
						Key = typeof(SalesOrder).GetGuidByType()
					}
				});
			}

			// Sales invoices add two rows, the invoice and then the recurring invoice, which share
			// this one check and so appear or vanish together. For example, with only Receipts and
			// SalesInvoices visible, the table has three rows: Receipt, SalesInvoice,
			// RecurringSalesInvoice.
			if(tabs.SalesInvoices.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.SalesInvoice
						}
					],
					Edit = new Businesses.Business.SalesInvoices.SalesInvoiceForm
					{
						FileID = FileID,
						Key = typeof(SalesInvoice).GetGuidByType()
					}
				});

				// RecurringSalesInvoices is written without the Businesses.Business prefix, so C#
				// resolves it against the enclosing namespaces.
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.RecurringSalesInvoice
						}
					],
					Edit = new RecurringSalesInvoices.RecurringSalesInvoiceForm
					{
						FileID = FileID,
						Key = typeof(RecurringSalesInvoice).GetGuidByType()
					}
				});
			}

			// Credit notes and delivery notes each add a single row, gated by their own tabs.
			if(tabs.CreditNotes.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.CreditNote
						}
					],
					Edit = new Businesses.Business.CreditNotes.CreditNoteForm
					{
						FileID = FileID,
						Key = typeof(CreditNote).GetGuidByType()
					}
				});
			}

			if(tabs.DeliveryNotes.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.DeliveryNote
						}
					],
					Edit = new Businesses.Business.DeliveryNotes.DeliveryNoteForm
					{
						FileID = FileID,
						Key = typeof(DeliveryNote).GetGuidByType()
					}
				});
			}

			// The supplier and purchase rows below mirror the customer and sales rows above.
			if(tabs.Suppliers.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Supplier
						}
					],
					Edit = new Businesses.Business.Suppliers.SupplierForm
					{
						FileID = FileID,
						Key = typeof(Supplier).GetGuidByType()
					}
				});
			}

			if(tabs.PurchaseQuotes.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.PurchaseQuote
						}
					],
					Edit = new Businesses.Business.PurchaseQuotes.PurchaseQuoteForm
					{
						FileID = FileID,
						Key = typeof(PurchaseQuote).GetGuidByType()
					}
				});
			}

			if(tabs.PurchaseOrders.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.PurchaseOrder
						}
					],
					Edit = new Businesses.Business.PurchaseOrders.PurchaseOrderForm
					{
						FileID = FileID,
						Key = typeof(PurchaseOrder).GetGuidByType()
					}
				});
			}

			// Purchase invoices, like sales invoices, add a paired recurring row under the same
			// check.
			if(tabs.PurchaseInvoices.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.PurchaseInvoice
						}
					],
					Edit = new Businesses.Business.PurchaseInvoices.PurchaseInvoiceForm
					{
						FileID = FileID,
						Key = typeof(PurchaseInvoice).GetGuidByType()
					}
				});

				// Keyed by the RecurringPurchaseInvoice type, separately from the PurchaseInvoice
				// key in the row before it.
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.RecurringPurchaseInvoice
						}
					],
					Edit = new RecurringPurchaseInvoices.RecurringPurchaseInvoiceForm
					{
						FileID = FileID,
						Key = typeof(RecurringPurchaseInvoice).GetGuidByType()
					}
				});
			}

			if(tabs.DebitNotes.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.DebitNote
						}
					],
					Edit = new Businesses.Business.DebitNotes.DebitNoteForm
					{
						FileID = FileID,
						Key = typeof(DebitNote).GetGuidByType()
					}
				});
			}

			if(tabs.GoodsReceipts.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.GoodsReceipt
						}
					],
					Edit = new Businesses.Business.GoodsReceipts.GoodsReceiptForm
					{
						FileID = FileID,
						Key = typeof(GoodsReceipt).GetGuidByType()
					}
				});
			}

			if(tabs.InventoryItems.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.InventoryItem
						}
					],
					Edit = new Businesses.Business.InventoryItems.InventoryItemForm
					{
						FileID = FileID,
						Key = typeof(InventoryItem).GetGuidByType()
					}
				});
			}

			if(tabs.InventoryTransfers.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.InventoryTransfer
						}
					],
					Edit = new Businesses.Business.InventoryTransfers.InventoryTransferForm
					{
						FileID = FileID,
						Key = typeof(InventoryTransfer).GetGuidByType()
					}
				});
			}

			// This row is labelled WriteOff, while its tab and form use the InventoryWriteOffs and
			// InventoryWriteOffForm names.
			if(tabs.InventoryWriteOffs.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.WriteOff
						}
					],
					Edit = new Businesses.Business.InventoryWriteOffs.InventoryWriteOffForm
					{
						FileID = FileID,
						Key = typeof(InventoryWriteOff).GetGuidByType()
					}
				});
			}

			// The ProductionOrders tab opens the manufacturing order form, and the key type is
			// written with its full Manager.Model name.
			if(tabs.ProductionOrders.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.ProductionOrder
						}
					],
					Edit = new Businesses.Business.ManufacturingOrders.ManufacturingOrderForm
					{
						FileID = FileID,
						Key = typeof(Manager.Model.ManufacturingOrder).GetGuidByType()
					}
				});
			}

			if(tabs.Employees.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Employee
						}
					],
					Edit = new Businesses.Business.Employees.EmployeeForm
					{
						FileID = FileID,
						Key = typeof(Employee).GetGuidByType()
					}
				});
			}

			// Payslips add a paired recurring payslip row under the same check.
			if(tabs.Payslips.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.Payslip
						}
					],
					Edit = new Businesses.Business.Payslips.PayslipForm
					{
						FileID = FileID,
						Key = typeof(Payslip).GetGuidByType()
					}
				});

				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.RecurringPayslip
						}
					],
					Edit = new RecurringPayslips.RecurringPayslipForm
					{
						FileID = FileID,
						Key = typeof(RecurringPayslip).GetGuidByType()
					}
				});
			}

			// BillableTime is both the tab and the namespace here; the form is
			// BillableTimeEntryForm, keyed by the fully qualified Manager.Model.BillableTimeEntry
			// type.
			if(tabs.BillableTime.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.BillableTime
						}
					],
					Edit = new Businesses.Business.BillableTime.BillableTimeEntryForm
					{
						FileID = FileID,
						Key = typeof(Manager.Model.BillableTimeEntry).GetGuidByType()
					}
				});
			}

			if(tabs.FixedAssets.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.FixedAsset
						}
					],
					Edit = new Businesses.Business.FixedAssets.FixedAssetForm
					{
						FileID = FileID,
						Key = typeof(FixedAsset).GetGuidByType()
					}
				});
			}

			if(tabs.IntangibleAssets.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.IntangibleAsset
						}
					],
					Edit = new Businesses.Business.IntangibleAssets.IntangibleAssetForm
					{
						FileID = FileID,
						Key = typeof(IntangibleAsset).GetGuidByType()
					}
				});
			}

			// Capital account defaults are edited through MemberForm from the
			// Settings.CapitalAccounts namespace, keyed by the CapitalAccount type.
			if(tabs.CapitalAccounts.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.CapitalAccount
						}
					],
					Edit = new Businesses.Business.Settings.CapitalAccounts.MemberForm
					{
						FileID = FileID,
						Key = typeof(CapitalAccount).GetGuidByType()
					}
				});
			}

			if(tabs.SpecialAccounts.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.SpecialAccount
						}
					],
					Edit = new Businesses.Business.SpecialAccounts.SpecialAccountForm
					{
						FileID = FileID,
						Key = typeof(SpecialAccount).GetGuidByType()
					}
				});
			}

			// Journal entries add a paired recurring journal entry row under the same check,
			// making it the last pair in the table.
			if(tabs.JournalEntries.Visible)
			{
				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.JournalEntry
						}
					],
					Edit = new Businesses.Business.JournalEntries.JournalEntryForm
					{
						FileID = FileID,
						Key = typeof(JournalEntry).GetGuidByType()
					}
				});

				rows.Add(new Row()
				{
					Cells =
					[
						new Cell
						{
							Value = Globalization.Strings.RecurringJournalEntry
						}
					],
					Edit = new RecurringJournalEntries.RecurringJournalEntryForm
					{
						FileID = FileID,
						Key = typeof(RecurringJournalEntry).GetGuidByType()
					}
				});
			}

			// The rows are returned in the order they were added, which follows the order of the
			// checks above.
			return rows;
		}
	}
}
