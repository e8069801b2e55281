/*
 * On a GET request, merges payslip items that share a name and then redirects to the PayslipItems
 * page. It runs the same three passes for earnings, deduction and contribution items. In each
 * pass, items with a non-blank name are grouped by exact name. Every payslip line pointing to a
 * duplicate is repointed to the group's first item and the payslip is saved; only after that are
 * the duplicates removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using HttpRequest = HttpFramework.HttpRequest;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems
{
	/// <summary>Page for merging items on all payslips then redirecting to the
	/// <see cref="T:ManagerServer.HttpHandlers.Businesses.Business.Settings.PayslipItems.PayslipItems"/> page.
	/// </summary>
	internal sealed class PayslipItemsFindAndMerge : HtmlResource
	{
		/// <summary>Responds to a GET request.</summary>
		public override void Get()
		{
			// Find and merge the payslip earnings items
			foreach (var group in Objects.Get(this.FileID.Value)
				.OfType<PayslipEarningsItem>()
				.Where(x => !string.IsNullOrWhiteSpace(x.Name))
				.GroupBy(x => x.Name)
				.Where(x => x.Count() > 1))
			{
				// The first item in each group is kept, and all the others become keys to replace.
				// For example, items A, B and C all named Bonus keep A: lines using B or C are
				// repointed to A, then B and C are removed. Which item is first follows the order
				// Objects.Get returns them in.
				var keys = new HashSet<Guid>(group.Skip(1).Select(x => x.Key));
				Guid newKey = group.First().Key;

				// Payslips are snapshotted with ToArray before Objects.Put writes any of them
				// back.
				foreach (var payslip in Objects.Get(this.FileID.Value).OfType<Payslip>().ToArray())
				{
					if (payslip.Earnings != null)
					{
						bool changed = false;

						foreach (Payslip.Earned earned in payslip.Earnings)
						{
							// Lines that have no item are left alone.
							if (earned.Item.HasValue && keys.Contains(earned.Item.Value))
							{
								earned.Item = newKey;
								changed = true;
							}
						}

						// Only payslips with at least one repointed line are saved.
						if (changed)
						{
							Objects.Put(this.FileID.Value, payslip);
						}
					}
				}

				// Removal comes after every payslip has been repointed, so no saved line keeps a
				// removed key.
				foreach (Guid key in keys)
				{
					Objects.Remove(this.FileID.Value, key);
				}
			}

			// Find and merge the payslip deduction items
			foreach (var group in Objects.Get(this.FileID.Value)
				.OfType<PayslipDeductionItem>()
				.Where(x => !string.IsNullOrWhiteSpace(x.Name))
				.GroupBy(x => x.Name)
				.Where(x => x.Count() > 1))
			{
				var keys = new HashSet<Guid>(group.Skip(1).Select(x => x.Key));
				Guid newKey = group.First().Key;

				foreach (var payslip in Objects.Get(this.FileID.Value).OfType<Payslip>().ToArray())
				{
					if (payslip.Deductions != null)
					{
						bool changed = false;

						foreach (Payslip.Deduction deducted in payslip.Deductions)
						{
							if (deducted.Item.HasValue && keys.Contains(deducted.Item.Value))
							{
								deducted.Item = newKey;
								changed = true;
							}
						}

						if (changed)
						{
							Objects.Put(this.FileID.Value, payslip);
						}
					}
				}

				foreach (Guid key in keys)
				{
					Objects.Remove(this.FileID.Value, key);
				}
			}

			// Find and merge the payslip contribution items
			foreach (var group in Objects.Get(this.FileID.Value)
				.OfType<PayslipContributionItem>()
				.Where(x => !string.IsNullOrWhiteSpace(x.Name))
				.GroupBy(x => x.Name)
				.Where(x => x.Count() > 1))
			{
				var keys = new HashSet<Guid>(group.Skip(1).Select(x => x.Key));
				Guid newKey = group.First().Key;

				foreach (var payslip in Objects.Get(this.FileID.Value).OfType<Payslip>().ToArray())
				{
					if (payslip.Contributions != null)
					{
						bool changed = false;

						foreach (Payslip.Contribution contributed in payslip.Contributions)
						{
							if (contributed.Item.HasValue && keys.Contains(contributed.Item.Value))
							{
								contributed.Item = newKey;
								changed = true;
							}
						}

						if (changed)
						{
							Objects.Put(this.FileID.Value, payslip);
						}
					}
				}

				foreach (Guid key in keys)
				{
					Objects.Remove(this.FileID.Value, key);
				}
			}

			// Once all three passes finish, redirects to the item list for the same file.
			this.Response.Redirect(new PayslipItems
			{
				FileID = this.FileID
			}.ToUrl());
		}
	}
}
