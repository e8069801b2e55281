/*
 * Reports printed inventory to the service once the print server confirms a tag job. RecordJob
 * stores a job under its print job ID. When PrintTagResult fires with that ID and an OK result,
 * the report runs in the background with growing retry delays, and a desktop notification appears
 * on success. A job must be recorded before its result event arrives, or that result is ignored.
 */
using System;
using System.Collections.Generic;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Cross;
using NorraLia.Domain;
using System.Threading.Tasks;
using System.Net.Http;
using Eto.Forms;


namespace NorraLia.Service
{
	class PrintedNotificationService
	{
		private static object serviceLock = new object();
		private static PrintedNotificationService _Service;
		public static PrintedNotificationService Instance
		{
			get
			{
				if (_Service == null)
					lock (serviceLock)
						if (_Service == null)
							return _Service = new PrintedNotificationService();
				return _Service;
			}
		}

		private PrintService printService = PrintService.Instance;

		Dictionary<int, PrintedNotificationJob> Jobs = new Dictionary<int, PrintedNotificationJob>();

		private PrintedNotificationService()
		{
			printService.PrintServer.PrintTagResult += PrintServer_PrintTagResult;
		}

		public void RecordJob(PrintedNotificationJob job)
		{
			// Dictionary.Add throws if a job with the same JobId is already recorded.
			Jobs.Add(job.JobId, job);

		}

		private void PrintServer_PrintTagResult(object sender, PrintServerResultEventArgs e)
		{
			PrintedNotificationJob job;
			if (!Jobs.TryGetValue(e.PrintJobID, out job))
				return;

			if (e.Result != PrintServerResult.OK)
				return;

			NotifyPrintedInventory(job);

		}


		public static void NotifyPrintedInventory(PrintedNotificationJob Job)
		{
			NotifyPrintedInventory(Job.Account, Job.PrintedItems, Job.IsChecked, Job.TagType);
		}

		public static void NotifyPrintedInventory(ConsignorAccount account, List<InventoryPrintItem> printedItems, bool isChecked, string tagType)
		{
			// The caller returns at once, and failures only reach the console.
			_ = Task.Run(async () =>
							{
								await DoNotifyOfPrintedInventory(account, printedItems, isChecked, tagType, 1);
							});

		}

		private static async Task DoNotifyOfPrintedInventory(ConsignorAccount account, List<InventoryPrintItem> printedItems, bool isChecked, string tagType, int attempt)
		{
			// At most ten attempts are made. After failed attempt n the code waits 5000*n ms, so 5
			// s, then 10 s, up to 50 s, or 275 s in total before it gives up.
			if (attempt > 10)
				return;

			try
			{
				var result = await InventoryService.NotifyInventoryPrinted(account, printedItems, isChecked, tagType);

				if (result.Success)
				{
					var itemText = "";
					switch (printedItems.Count)
					{
						case 1: itemText = "An inventory item was"; break;
						default: itemText = $"{printedItems.Count} inventory items were"; break;

					}

					// Invoke runs the notification on the UI thread, because this code runs on a
					// thread-pool task.
					Eto.Forms.Application.Instance.Invoke(new Action(() =>
					{
						var notification = new Notification();
						notification.Title = "NorraLia";
						notification.Message = $"{itemText} marked as Label Printed";
						notification.Show();
					}));

					return;
				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e);
			}
			await Task.Delay(5000 * attempt);
			await DoNotifyOfPrintedInventory(account, printedItems, isChecked, tagType, ++attempt);
		}
	}
}
