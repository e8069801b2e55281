/*
 * Builds the inventory revaluation worksheet. For each inventory item it compares the current
 * on-hand ledger balance at the worksheet date with a revalued balance, and it shows the
 * difference between them. The revalued balance prices the item's net quantity on hand from its
 * newest incoming transactions. These are non-sale entries with a positive amount, or journal
 * entries. GetViewModel reads the general ledger up to the date and passes it to
 * GetInventoryOnHandTransactions to get the revalued set. It then collects one revaluation line
 * for each nonzero difference. Any lines are serialized into a new InventoryRevaluation that is
 * handed to a button opening the revaluation form. Otherwise the view shows a message instead.
 */
using System;
using System.Linq;
using ProtoBuf;
using ManagerServer.Extensions;
using Manager;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;
using System.Collections.Generic;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryItems.InventoryRevaluationWorksheet
{
	/// <summary>
	/// Inventory Revaluation Worksheet View.
	/// </summary>
	[ProtoContract]
	internal sealed class InventoryRevaluationWorksheetView : Report2<Manager.Model.InventoryRevaluationWorksheet>
	{
		public override string Name => "Inventory Revaluation Worksheet";

		/// <summary>
		/// Going up returns to the worksheet list for the same business file, and editing opens the
		/// form for this worksheet's Key.
		/// </summary>
		public override HttpFramework.HttpHandler ParentHandler => new InventoryRevaluationWorksheetList() { FileID = this.FileID };

		public override HttpFramework.HttpHandler EditHandler => new InventoryRevaluationWorksheetForm() { FileID = this.FileID, Key = this.Key };

		public override ViewModel GetViewModel (Manager.Model.InventoryRevaluationWorksheet report)
		{
			var lines = new List<Manager.Model.InventoryRevaluation.Line> ();

			// Computed once and shared by every drill-down cell below.
			var referrer = this.ToReferrer ();

			var viewModel = new ViewModel {

				Subtitle = string.Format (Strings.As_at_XXX, report.Date.ToLocalShortDisplayString ()),
			
				Columns = {
					new Column { Name = Strings.CurrentBalance, NumberStyle = NumberStyle.Currency },
					new Column { Name = Strings.RevaluedBalance, NumberStyle = NumberStyle.Currency },
					new Column { Name = Strings.Difference, NumberStyle = NumberStyle.Currency, IsBold = true }
				}
			};

			var database = ApplicationData.Get (this.FileID);

			var baseCurrency = ApplicationData.Get (this.FileID).Single<Manager.Model.BaseCurrency> ();

			// Transactions dated on or before the worksheet date. Both the current and the
			// revalued figures are derived from this one array, so they share the same cut-off.
			var transactions = new GeneralLedger (this.FileID).Where (x => x.Date <= report.Date).ToArray ();

			var onHandTransactions = InventoryRevaluationWorksheetView.GetInventoryOnHandTransactions (database, transactions);

			// Current balances come only from transactions posted to inventory-on-hand accounts,
			// grouped per item and listed by name with code.
			foreach (var group in transactions.Where (x => x.GeneralLedgerAccount.IsInventoryOnHand).GroupBy (x => x.InventoryItem).OrderBy (x => x.Key.NameWithCode)) {

				var current = group.Sum (x => x.BaseAmount);

				// The revalued transactions are matched to this item by its Key.
				var revalued = onHandTransactions.Where (x => x.InventoryItem.Key == group.Key.Key).Sum (x => x.BaseAmount);

				var difference = revalued - current;

				// An item is omitted only when both figures are zero. A row with one side zero
				// still appears.
				if (revalued != decimal.Zero || current != decimal.Zero) {

					viewModel.Rows.Add (
						new SimpleRow {

							Name = group.Key.NameWithCode,

							Cells = new List<Cell> {

								new Cell {

									Value = current,

									HttpHandler = new InventoryRevaluationWorksheetCurrentBalanceTransactions {

										FileID = this.FileID,

										Date = report.Date,

										InventoryItem = group.Key.Key,

										Referrer = referrer
									}
								},

								new Cell {

									Value = revalued,

									HttpHandler = new InventoryRevaluationWorksheetAmountTransactions {

										FileID = this.FileID,

										Date = report.Date,

										InventoryItem = group.Key.Key,

										Referrer = referrer
									}
								},

								new Cell { Value = difference }
							}
						}
					);

					// An item whose balance already equals the revalued amount shows a row but
					// adds no revaluation line.
					if (difference != decimal.Zero) {

						// Line is required.

						lines.Add (
							new Manager.Model.InventoryRevaluation.Line {

								InventoryItem = group.Key.Key,

								Amount = difference
							}
						);
					}
				}	
			}

			viewModel.Rows.Add (new TotalRow ());
			
			// The prefilled revaluation is dated at the worksheet date and passed to the form
			// button as protobuf bytes in Data.
			if (lines.Any ()) {

				using (var stream = new System.IO.MemoryStream ()) {

					var inventoryRevaluation = new Manager.Model.InventoryRevaluation ();

					inventoryRevaluation.Date = report.Date;

					inventoryRevaluation.Lines = lines.ToArray ();

					ProtoBuf.Serializer.Serialize (stream, inventoryRevaluation);

					viewModel.CustomButton = new FormButton {

						Name = Strings.NewInventoryRevaluation,

						HttpHandler = new ManagerServer.HttpHandlers.Businesses.Business.InventoryRevaluations.InventoryRevaluationForm {

							FileID = this.FileID,

							Referrer = this.ToReferrer ()
						},

						Data = stream.ToArray ()
					};
				}
			
			} else {

				viewModel.CustomMessage = "Nothing is required.";
			}

			return viewModel;
		}

		/// <summary>
		/// Returns the transactions whose amounts make up each item's revalued on-hand balance. The
		/// result covers all items together, so callers filter it by item.
		/// </summary>
		public static GeneralLedgerTransaction[] GetInventoryOnHandTransactions (Manager.Database database, GeneralLedgerTransaction[] transactions)
		{
			var baseCurrency = database.Single<Manager.Model.BaseCurrency> ();

			var results = new List<GeneralLedgerTransaction> ();

			// Tax entries and existing inventory revaluations are left out, so the revalued figure
			// is built from source transactions only. The current balance in GetViewModel still
			// includes them.
			foreach (var group in transactions.Where (x => x.InventoryItem != null && !x.IsTaxTransaction && !(x.Transaction is Manager.Model.InventoryRevaluation)).GroupBy (x => x.InventoryItem)) {

				// Net quantity across the item's transactions. Transactions without a Qty are
				// ignored.
				var qty = group.Where (x => x.Qty.HasValue).Sum (x => x.Qty.Value);

				// Items with zero or negative net quantity contribute nothing, so their revalued
				// balance is zero.
				if (qty > decimal.Zero) {

					var qtyRemaining = qty;

					// Walking newest first values the remaining quantity at the most recent costs.
					foreach (var transaction in
					         group.Where ( x => (!x.IsSale && x.BaseAmount > decimal.Zero) || x.Transaction is Manager.Model.JournalEntry).OrderByDescending (x => x.Date)
					) {

						// Entries without a quantity, or with zero quantity, are included in full
						// and consume none of the remaining quantity.
						if (!(transaction.Qty.HasValue) || transaction.Qty.Value == decimal.Zero) {

							results.Add (transaction);

						} else if (transaction.Qty.Value >= decimal.Zero) {

							// This branch is reached only for positive quantities. A negative Qty
							// fails the else-if and is passed over without being added or counted.
							if (transaction.Qty.Value <= qtyRemaining) {

								qtyRemaining -= transaction.Qty.Value;

								results.Add (transaction);

								// Once the on-hand quantity is fully allocated, older transactions
								// are not used.
								if (qtyRemaining == decimal.Zero) {
		
									break;
								}

							} else {

								// Only part of this transaction's quantity is still on hand, so
								// its amount is prorated. For example, with 10 on hand, a newest
								// purchase of 6 for 60 is taken whole, leaving 4. An older
								// purchase of 8 for 100 then gives round(4 / 8 × 100) = 50, so the
								// revalued total is 110.
								var baseAmount = baseCurrency.Round (qtyRemaining / transaction.Qty.Value * transaction.BaseAmount);

								// The partial copy is built from the source's fields but carries
								// the prorated baseAmount and qtyRemaining.
								results.Add (
									new GeneralLedgerTransaction (
										database,
										transaction.Date,
										baseAmount,
										baseCurrency,
										transaction.GeneralLedgerAccount,
										transaction.Transaction,
										transaction.BankAccount,
										transaction.SpecialAccount,
										transaction.CapitalAccount,
										transaction.TaxCode,
										transaction.Division,
										transaction.IntangibleAsset,
										transaction.FixedAsset,
										transaction.InventoryItem,
										transaction.InventoryLocation,
										transaction.Customer,
										transaction.Supplier,
										transaction.Employee,
										transaction.SalesInvoice,
										transaction.PurchaseInvoice,
										transaction.ExpenseClaimPayer,
										transaction.PayslipEarningsItem,
										transaction.PayslipDeductionItem,
										transaction.PayslipContributionItem,
										transaction.InventoryKit,
										qtyRemaining,
										transaction.IsBalancing,
										baseAmount,
										baseAmount,
										null,
										transaction.TransactionLine,
										transaction.CapitalSubaccount,
										transaction.IsTaxTransaction,
										transaction.IsReversedTaxTransaction,
										transaction.IsCostOfGoodsSold,
										transaction.CostOfGoodsSoldQty,
										transaction.NonInventoryItem,
										transaction.ForeignExchangeRevaluationCurrency,
										transaction.ContraTransactions,
										transaction.IsBillableExpense,
										transaction.TaxComponent,
										transaction.AccrualBasisTransaction,
										transaction.SalesOrder,
										transaction.PurchaseOrder,
										transaction.CashBasisAdjustment,
										transaction.OriginalDate,
										transaction.Project,
										transaction.ReportingCategory,
										transaction.ReportingCategoryReversed
									)
								);

								// The partial transaction exhausts the remaining quantity, so the
								// walk ends here.
								break;
							}
						}
					}
				}
			}

			return results.ToArray ();
		}
	}
}
