/*
 * Shows the state of the label printer and finds one when none is set up. On first display, a
 * worker task reports the configured printer or searches unconfigured USB printers, configuring
 * the first accepted one as CAPrinter. While the panel is loaded, the print server's status events
 * refresh the text, images and buttons through UpdateStatus. A one-time check also shows an update
 * link when a version service reports a newer version.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.PrintServer;
using BrisaLio.TPS.Cross;

using System.Threading;
using NorraLia.Images;
using NorraLia.Service;
using NorraLia.Util;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace NorraLia.Components {
  public class PrintPanel : Panel {

    #pragma warning disable 169, 649
    Label PrintServerStatus;
    Label VersionNumber;
    ImageView UsbStatus;
    ImageView PrinterImage;
    LinkButton FindPrinterButton;
    LinkButton CalibratePrinterButton;
    LinkButton UpdateAvailable;
    #pragma warning restore 169, 649
    private PrintService printService = PrintService.Instance;
    /// <summary>
    /// This flag is static, so it is shared by every panel in the process and the version check
    /// runs at most once.
    /// </summary>
    private static bool lookedForVersion;
    private static object versionLock = new Object();
    private string updateAvailableUrl = "";

    public PrintPanel() {
      XamlReader.Load(this);

      LoadComplete += PrintPanel_LoadComplete;
      UnLoad += PrintPanel_UnLoad;
      Shown += PrintPanel_Shown;

      GetCurrentVersion();
    }

    private void PrintPanel_Shown(object sender, EventArgs e) {
      // The printer search runs on a worker task, so the panel can show before the search
      // finishes.
      Task.Run(HandlePrintServerStarted);
      VersionNumber.Text = "v " + ServiceConfig.Version;
    }

    private void GetCurrentVersion() {
      // Only want to do this at the start of the application
      lock( versionLock ) {
        if( lookedForVersion ) {
          return;
        }
        lookedForVersion = true;
      }

      Task.Run(async () => {
        var result = await VersionService.FindCurrentVersion();
        if( !result.Success ) { return; }
        var isParseable = Version.TryParse(ServiceConfig.Version, out var currentVersion);
        if( !isParseable ) { return; }
        isParseable = Version.TryParse(result.Data.version, out var serviceVersion);
        if( !isParseable ) { return; }
        // For example, a running 1.2.0 against a reported 1.3.0 compares below zero, so the link
        // is shown. An equal or older reported version returns early.
        var compareResult = currentVersion.CompareTo(serviceVersion);
        if( compareResult >= 0 ) { return; }
        updateAvailableUrl = result.Data.url;
        // This code runs on a worker task, so the link's visibility is changed on the UI thread.
        Application.Instance.Invoke(() => {
          UpdateAvailable.Visible = true;
        });
      });
    }

    private void UpdateAvailable_Click(object sender, EventArgs e) {
      UrlHelper.OpenUrl(updateAvailableUrl);
    }

    private void PrintPanel_LoadComplete(object sender, EventArgs e) {
      // These subscriptions are removed again in the UnLoad handler.
      printService.PrintServer.InternalPrinterStatusChangedEvent += Ps_InternalPrinterStatusChangedEvent;
      printService.PrintServer.UsbDeviceConnectionEvent += PrintServer_UsbDeviceConnectionEvent;
      printService.PrintServer.PrinterStatusChangedEvent += PrintServer_PrinterStatusChangedEvent;
    }

    private void PrintPanel_UnLoad(object sender, EventArgs e) {
      printService.PrintServer.InternalPrinterStatusChangedEvent -= Ps_InternalPrinterStatusChangedEvent;
      printService.PrintServer.UsbDeviceConnectionEvent -= PrintServer_UsbDeviceConnectionEvent;
      printService.PrintServer.PrinterStatusChangedEvent -= PrintServer_PrinterStatusChangedEvent;
    }

    private void PrintServer_UsbDeviceConnectionEvent(object sender, UsbDeviceConnectionEventArgs e) {
      Task.Run(() => {
        if( printService.ConfiguredPrinter == null ) { return; }
        var ConnectedString = printService.ConfiguredPrinter.Connected ? "Connected" : "Not Connected";
        UpdateStatus(printService.ConfiguredPrinter.Model.Model + " " + ConnectedString);
      });
    }

    private void FindPrinter(object sender, EventArgs eventArgs) {
      UpdateStatus("Finding Printer...");
      FindPrinterButton.Visible = false;
      // After a one-second pause, the current printer configuration is dropped and the full search
      // runs again.
      Task.Run(() => { 
        Thread.Sleep(1000);
        printService.UnconfigurePrinter();
        HandlePrintServerStarted();        
      });
    }

    private void PrintServer_PrinterStatusChangedEvent(object sender, PrinterStatusChangedEventArgs e) {
      // Only events for the printer named CAPrinter, the name this panel gives the printer it
      // configures, update the status.
      if( e.PrinterConfigurationItem.Name != "CAPrinter" ) { return; }
      Task.Run(() => {
        var ConnectedString = printService.ConfiguredPrinter.Connected ? "Connected" : "Not Connected";
        UpdateStatus(printService.ConfiguredPrinter.Model.Model + " " + ConnectedString);
      });
    }

    private void Ps_InternalPrinterStatusChangedEvent(object sender, InternalPrinterStatusChangedEventArgs e) {
      if( e.PrinterConfigurationItem.Name != "CAPrinter" ) { return; }
      Task.Run(() => { 
        UpdateStatus(String.Format("{0} {1}", printService.ConfiguredPrinter.Model.Model, e.InternalStatus));
      });
    }

    private void UpdateStatus(string status) {
      // The printer is read before the UI call, so the icons match the printer as it was when the
      // status was produced.
      var printer = printService.ConfiguredPrinter;
      Application.Instance.Invoke(() => {
        PrintServerStatus.Text = status;
        if( printer == null ) {
          PrinterImage.Image = HardwareIcons.Printer;
          FindPrinterButton.Visible = true;
          CalibratePrinterButton.Visible = false;
        } else {
          PrinterImage.Image = HardwareIcons.PrinterImage(printer.Model.UsbVid, printer.Model.UsbPid);
          // The USB icon shows as connected when the printer is connected or its internal status
          // level is Ready.
          UsbStatus.Image = (printer.Status == BrisaLio.TPS.Common.Configuration.PrinterStatus.Connected || printer.InternalStatus.Level == BrisaLio.TPS.Common.Configuration.InternalPrinterStatus.StatusLevel.Ready)
                                  ? HardwareIcons.UsbConnected : HardwareIcons.UsbDisconnected;
          // Find is offered only for a disconnected printer, and Calibrate only for a connected
          // one.
          FindPrinterButton.Visible = (printer.Status == BrisaLio.TPS.Common.Configuration.PrinterStatus.Disconnected);
          CalibratePrinterButton.Visible = (printer.Status == BrisaLio.TPS.Common.Configuration.PrinterStatus.Connected);
        }
      });
    }

    private void HandlePrintServerStarted() {
      var errors = new PrintServerErrors();

      // Let's look invoke into looking for our configured printer first
      var printerConfig = printService.ConfiguredPrinter;
      // A configured and connected printer ends the search. A configured but disconnected printer
      // is reported, and the search goes on.
      if( printerConfig != null ) {
        var ConnectedString = printerConfig.Connected ? "Connected" : "Not Connected";
        UpdateStatus(printerConfig.Model.Model + " " + ConnectedString);
        // If we are also connected lets stop there, otherwise keep looking for a printer
        if( printerConfig.Status == BrisaLio.TPS.Common.Configuration.PrinterStatus.Connected ) { return; }
      }

      if( !printService.PrintServer.GetUnconfiguredUsbPrinters(PrinterType.RegularPrinter, ref errors, out IEnumerable<IPrinterDescriptor> unconfiguredPrinters) ) { UpdateStatus("Failure to retreive printers"); }
      // errors starts non-null and is passed by reference, so the search loop runs only when the
      // call sets it to null.
      if( errors != null ) {
        UpdateStatus(errors.Errors.ToString());
      } else {
        foreach( var p in unconfiguredPrinters ) {
          // Printers from makers other than Zebra or TSC are skipped.
          var validManufacturers = new[] { "Zebra", "TSC" };
          if( !validManufacturers.Contains(p.Model.Manufacturer) ) {
            continue;
          }
          // The first printer that configures successfully is named CAPrinter, the name the status
          // handlers and calibration look for, and the search ends there.
          p.Name = "CAPrinter";
          var configErrors = new PrintServerErrors();
          if( printService.PrintServer.ConfigurePrinter(PrinterType.RegularPrinter, p, out configErrors) ) {
            printerConfig = p;
            UpdateStatus(printerConfig.Model.Model + " Found");
            return;
          }
        }
        UpdateStatus("No Printers Found");
      }
    }

    public void HandleCalibrateClick(object sender, EventArgs e) {
      // Asks the print server to auto-sense tags on CAPrinter; both of its outputs are discarded.
      printService.PrintServer.AutoSenseTagPrinter("CAPrinter", out _, out string errorString);
    }

  }
}
