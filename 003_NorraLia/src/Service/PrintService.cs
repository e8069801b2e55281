/*
 * Wraps a single print server that reads its configuration from the Data folder used by
 * ConfigurationService. Start initializes it. Restart stops it and initializes it again, then
 * starts it once initialization reports back. Print builds a tag job for the printer named
 * "CAPrinter", and ConfiguredPrinter and UnconfigurePrinter look up and remove that same tag
 * printer.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.Common;
using System.Collections;
using TPSCommon = BrisaLio.TPS.Common;
using TPSCommonCfg = BrisaLio.TPS.Common.Configuration;
using static BrisaLio.TPS.Cross.PrintServerErrors;
using BrisaLio.TPS.Common.Configuration;
using NorraLia.Domain;

namespace NorraLia.Service
{
	public class PrintService
	{
		private static volatile PrintService _Service = null;
		private static object serviceLock = new object();
		private static string InitUri = ConfigurationService.configSaveParentFolder;

		public static PrintService Instance
		{
			get
			{
				// The volatile field lets later calls skip the lock, and the second check stops
				// two threads from each building a server.
				if (_Service == null)
					lock (serviceLock)
						if (_Service == null)
							return _Service = new PrintService();
				return _Service;
			}
		}

		public BrisaLio.TPS.PrintServer.PrintServer PrintServer { get; private set; }

		protected PrintService()
		{
			this.PrintServer = new BrisaLio.TPS.PrintServer.PrintServer();
			this.PrintServer.PrintUnhandledException += PrintServer_PrintUnhandledException;
		}

		internal void Stop()
		{
			PrintServer.Stop(true);
		}

		private void PrintServer_PrintUnhandledException(object sender, PrintServerExceptionEventArgs e)
		{
			Console.WriteLine(e.Exception);
		}

		public PrintServerErrors Start()
		{
			PrintServerErrors errors = new PrintServerErrors();

			PrintServer.Initialize(InitUri, ref errors);
			// Returns null when initialization recorded no errors.
			return errors.Errors == null ? null : errors;
		}

		public PrintServerErrors Restart()
		{
			var errors = new PrintServerErrors();
			PrintServer.Stop(false);

			// The handler unsubscribes itself after one call, so its Start runs once per Restart.
			PrintServer.InitializeResult += PrintServer_InitializeResult;
			PrintServer.Initialize(InitUri, ref errors);
			return errors;
		}

		private void PrintServer_InitializeResult(object sender, PrintServerResultEventArgs e)
		{
			var errors = new PrintServerErrors();
			PrintServer.Start(ref errors);

			PrintServer.InitializeResult -= PrintServer_InitializeResult;
		}

		public void UnconfigurePrinter()
		{
			var errors = new PrintServerErrors();
			var printer = ConfiguredPrinter;
			if(printer!=null)
				Instance.PrintServer.UnconfigurePrinter(PrinterType.Tag, printer, out errors);
		}

		public IPrinterDescriptor ConfiguredPrinter
		{
			get
			{
				PrintServerErrors errors = new PrintServerErrors();
				IEnumerable<IPrinterDescriptor> printers;
				if (Instance.PrintServer.GetConfiguredPrinters(PrinterType.Tag, ref errors, out printers))
				{
					foreach(var printer in printers)
					{
						// Only a tag printer named "CAPrinter" counts. The first match is
						// returned, and null if none exists or the query fails.
						if (printer.Name != "CAPrinter")
							continue;

						return printer;
					}
				}
				return null;
			}
			
		}

		internal static int Print(IEnumerable<object> selectedItems, string tagName, bool printTotalQuantity)
		{
			TagPrintJob job = new TagPrintJob("CAPrinter", tagName);
			foreach (var tag in selectedItems) {
				// Each item must be an InventoryPrintItem, or the cast throws. With
				// printTotalQuantity true, items of Quantity 3 and 1 add 4 tags; with it false, 2.
				var item = (InventoryPrintItem)tag;
				var qty = printTotalQuantity ? item.Quantity : 1;
				for (var i = 0; i < qty; i++)
					job.AddTagData(item.TagData);
			}
			Console.WriteLine($"Printing {job.TagCount} tags");

			if (Instance.PrintServer.PrintTag(job, out var printJobId, out var printJobMsg))
			{
				Console.WriteLine(printJobMsg);
				return printJobId;
			}

			// -1 means the print server did not accept the job. Otherwise the returned ID is the
			// one PrintTagResult events carry.
			return -1;
		}

		
	}
}
