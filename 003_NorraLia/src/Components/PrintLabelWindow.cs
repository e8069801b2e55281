/*
 * Runs the label printing dialog for one consignor account. It fills a header and an editable grid
 * with the items, then sends the selected items to the print service with the chosen tag type.
 * Printing stays disabled until the print server's result event for that job reports success or
 * failure. Accepted jobs are also recorded with the printed-notification service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer;

using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using NorraLia.Service;

namespace NorraLia.Components {
  
  internal class PrintLabelWindow : Dialog {

    #pragma warning disable 169, 649
    InventoryPrintItemHeader ConsignorInventoryHeader;
    EditableInventoryPrintItemGrid ConsignorInventoryGrid;
    CheckBox PrintTotalQuantity;
    DropDown PrintBox;
    Button Print;
    Spinner Spinner;
    Label PrintingStatus;
    #pragma warning restore 169, 649
    PrintService printService = PrintService.Instance;
    ConsignorAccount ConsignorAccount;
    int JobId;

    /// <summary>
    ///   Constructor initialized from XAML
    /// </summary>
    public PrintLabelWindow(ConsignorAccount ConsignorAccount, List<InventoryPrintItem> PrintItems) {
      // Loading the XAML fills the control fields above, so it must come before any of them is
      // used.
      XamlReader.Load(this);
      ConsignorInventoryGrid.ShowInventory(PrintItems);
      this.ConsignorAccount = ConsignorAccount;

      // The window listens for print results from here on, and the Closing handler removes this
      // subscription.
      printService.PrintServer.PrintTagResult += PrintServer_PrintTagResult;

      //Default selected print box
      PrintBox.SelectedIndex = 0; 

      ConsignorInventoryHeader.Height = 24;

      ConsignorInventoryHeader.ShowInventory(PrintItems);

      ConsignorInventoryHeader.CheckClicked += ConsignorInventoryHeader_CheckClicked;
    }

    private void ConsignorInventoryHeader_CheckClicked(object sender, EventArgs e) {
      ConsignorInventoryGrid.ToggleCheck();
    }

    private void PrintLabelWindow_Closing(object sender, CancelEventArgs e) {
      printService.PrintServer.PrintTagResult -= PrintServer_PrintTagResult;
    }

    private void PrintServer_PrintTagResult(object sender, PrintServerResultEventArgs e) {
      // Results carrying any other job id are ignored.
      if( e.PrintJobID != JobId ) { return;  }

      if( e.Result != PrintServerResult.SUCCESS ) {
        // The status controls are changed through Application.Instance.Invoke, so the change runs
        // on the UI thread.
        Application.Instance.Invoke(() => {
          PrintingStatus.Text = "Failed to print: " + e.PrintServerErrors.DisplayString;
          Spinner.Visible = false;
          Print.Enabled = true;
        });

      } else {
        Application.Instance.Invoke(() => {
          PrintingStatus.Text = "Sent to printer successfully";
          Spinner.Visible = false;
          Print.Enabled = true;
        });
      }
    }

    public void OnPrint(object sender, EventArgs args) {
      var checkVal = PrintTotalQuantity.Checked;
      bool printTotalQuantity = (checkVal.HasValue && checkVal.Value);
      Spinner.Visible = true;
      PrintingStatus.Visible = true;
      PrintingStatus.Text = "Sending to Printer";
      Print.Enabled = false;
      // A return of -1 means the job was not accepted, and the button is re-enabled at once. Any
      // other id is kept so the result handler can match it.
      JobId = PrintService.Print(ConsignorInventoryGrid.SelectedPrintItems, PrintBox.SelectedKey, printTotalQuantity);
      if( JobId == -1 ) {
        Spinner.Visible = false;
        PrintingStatus.Text = "Failed to print";
        Print.Enabled = true;
      } else {
        // Only accepted jobs are recorded, with the same items, tag type and total-quantity flag
        // that were sent.
        PrintedNotificationService.Instance.RecordJob(new PrintedNotificationJob() {
          JobId = JobId,
          Account = ConsignorAccount,
          IsChecked = printTotalQuantity,
          PrintedItems = ConsignorInventoryGrid.SelectedPrintItems,
          TagType = PrintBox.SelectedKey,
        });
      }
    }
  }
}
