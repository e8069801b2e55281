/*
 * Holds a print job ID with the account, items, quantity flag and tag type to report.
 */
using System.Collections.Generic;
using NorraLia.Domain;

namespace NorraLia.Service
{
	public class PrintedNotificationJob
	{
		public int JobId;
		public ConsignorAccount Account;
		public List<InventoryPrintItem> PrintedItems;
		public bool IsChecked;
		public string TagType;
	}
}
