/*
 * Builds a table of one supplier's purchase orders showing quantity on order, quantity received
 * through goods receipts, and quantity still to receive. InnerGet3 sums ledger transaction
 * quantities per order and per order referenced by goods receipts, then merges them into rows of
 * (order, on order, received). The Get* column methods then map those rows to cell values and
 * links, one entry per row in row order.
 */
using System;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
	[ProtoContract]
	internal sealed class SupplierQtyToReceive2 : NakedTable34<Tuple<PurchaseOrder, decimal, decimal>>
	{
		[ProtoMember(1)]
		public System.Guid Supplier;
		
		/// <summary>
		/// If the file or the supplier is not found, the null-conditional gives null and the title
		/// is just the separator and the label.
		/// </summary>
		internal override string GetTitle()
		=> ApplicationData.Get(FileID)?.SingleOrDefault<Supplier>(Supplier)?.NameWithCode + " — " + Strings.QtyToReceive;

		protected override void InnerGet3()
		{
			this.Columns = this.GetColumns();
			var database = ApplicationData.Get(this.FileID);
			// Sums Qty over this supplier's purchase-order transactions, grouped per order.
			// Transactions without a Qty are dropped.
			var orders = database.OfType<PurchaseOrder>()
				                  .SelectMany(x => x.GetGeneralLedgerTransactions(database))
				                  .Where(x => x.Supplier?.Key == this.Supplier)
				                  .Where(x => x.Qty.HasValue)
				                  .GroupBy(x => x.PurchaseOrderAsTransaction)
				                  .ToDictionary(x => x.Key, x => x.Sum(y => y.Qty.Value));
			
			// Only receipts linked to a purchase order count. Their quantities are summed per
			// order Guid and negated, so transactions of -3 and -2 give 5.
			var goodsReceipts = database.OfType<GoodsReceipt>().Where(x => x.PurchaseOrder.HasValue).SelectMany(x => x.GetGeneralLedgerTransactions(database))
				.Where(x => x.Supplier?.Key == this.Supplier)
				.Where(x => x.Qty.HasValue)
				.GroupBy(x => x.GoodsReceipt.PurchaseOrder.Value)
				.ToDictionary(x => x.Key, x => x.Sum(y => y.Qty.Value) * -1);
			
			// Orders that appear only through receipts are added with 0 on order so they still get
			// a row. Receipts whose order cannot be found are skipped.
			foreach (var x in goodsReceipts)
			{
				var order = database.SingleOrDefault<PurchaseOrder>(x.Key);
				if (order is null) continue;
				if (orders.ContainsKey(order)) continue;
				orders.Add(order, 0);
			}
			
			this.Rows = orders.Select(x =>
			{
				// Orders with no receipts show 0 received.
				var goodsReceipt = goodsReceipts.TryGetValue(x.Key.Key, out var qty) ? qty : 0;
				return new Tuple<PurchaseOrder, decimal, decimal>(x.Key, x.Value, goodsReceipt);
			}).ToArray();
			
			// Called only after Columns and Rows have been set.
			base.InnerGet3();
		}

		/// <summary>
		/// Returns one PurchaseOrderForm per row, in row order, all sharing the same referrer.
		/// </summary>
		public HttpFramework.HttpHandler[] GetEdit(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		{
			var referrer = this.ToReferrer();
			HttpFramework.HttpHandler[] edit = rows.Select(x => new PurchaseOrderForm
			{
				FileID = this.FileID,
				Key = x.Item1.Key,
				Referrer = referrer
			}).ToArray();
			return edit;
		}
		/// <summary>
		/// Same as GetEdit, but each row links to the read-only PurchaseOrderView.
		/// </summary>
		public HttpFramework.HttpHandler[] GetView(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		{
			var referrer = this.ToReferrer();
			HttpFramework.HttpHandler[] edit = rows.Select(x => new PurchaseOrderView
			{
				FileID = this.FileID,
				Key = x.Item1.Key,
				Referrer = referrer
			}).ToArray();
			return edit;
		}
		public System.DateTime[] GetDate(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		=> rows.Select(x => x.Item1.Date).ToArray();
		
		[NakedTable18.Reference] public string[] GetReference(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		=> rows.Select(x => x.Item1.Reference).ToArray();
		
		/// <summary>
		/// Looks up each order's supplier, and a supplier that is not found gives a null cell.
		/// </summary>
		public string[] GetSupplier(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		{
			var database = ApplicationData.Get(FileID);
			return rows.Select(x => database.SingleOrDefault<Supplier>(x.Item1.Supplier)?.NameWithCode).ToArray();
		}

		public decimal[] GetQtyOnOrder(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		=> rows.Select(x => x.Item2).ToArray();
		
		public decimal[] GetQtyReceived(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		=> rows.Select(x => x.Item3).ToArray();
		
		[NakedTable18.Bold]
		public System.Tuple<decimal, HttpFramework.HttpHandler>[] GetQtyToReceive(Tuple<PurchaseOrder, decimal, decimal>[] rows)
		{
			var referrer = this.ToReferrer();
			// The quantity to receive is on order minus received: 10 on order and 4 received gives
			// 6. Each cell links to that order's quantity-to-receive page.
			return rows.Select(x => new Tuple<decimal, HttpFramework.HttpHandler>(x.Item2 - x.Item3, new PurchaseOrderQtyToReceive
				                                                                   {
					                                                                   FileID = this.FileID,
					                                                                   PurchaseOrder = x.Item1.Key,
					                                                                   Referrer = referrer
				                                                                   })).ToArray();
		}
	}
}
