/*
 * Switches on the Discount flag for purchase invoices that have it off but have at least one line
 * with a nonzero DiscountPercentage. Those invoices are saved under the current user's name, and
 * the page reports how many were changed.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
	internal sealed class SetDiscountCheckboxOnPurchaseInvoices : BusinessTemplate
	{
		internal override string GetTitle()
		{
			return "SetDiscountCheckboxOnPurchaseInvoices";
		}

		protected override void InnerGet2()
		{
			using (Form())
			{
				InputSubmit();
			}
		}

		protected override Task InnerPost()
		{
			var results = new List<PurchaseInvoice>();

			foreach (var x in ApplicationData.Get(FileID).OfType<PurchaseInvoice>().ToArray())
			{
				if (x.Discount == false)
				{
					if (x.Lines != null)
					{
						// A single discounted line is enough. Invoices without lines are skipped
						// above.
						if (x.Lines.Any(x => x.DiscountPercentage != 0))
						{
							x.Discount = true;

							results.Add(x);
						}
					}
				}
			}

			ApplicationData.Process(FileID,
				results.ToArray(),
				userName: GetUserName());

			Write("Done - " + results.Count);

			return Task.CompletedTask;
		}
	}
}
