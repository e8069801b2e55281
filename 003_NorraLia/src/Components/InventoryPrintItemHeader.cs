/*
 * Uses a grid only as a column header for the print item list. It declares the check, SKU,
 * quantity, date, price and name columns and collapses its rows so only the header strip shows.
 * Clicks over the check column are reported through CheckClicked so an owner can act on them.
 * ShowInventory gives it the same items as the grid beneath it.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections;
using Eto.Forms;

using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using NorraLia.Service;

namespace NorraLia.Components {
  
  public class InventoryPrintItemHeader : GridView {
    private Collection<InventoryPrintItem> FilteredCollection;

    public event System.EventHandler CheckClicked;

    public InventoryPrintItemHeader() {
      Border = BorderType.None;

      Columns.Add(new GridColumn {
        HeaderText = " ✓ ",
        DataCell = new CheckBoxCell("Check"),
        AutoSize = true,
        Resizable = false,
        Editable = true,
        Width = 32
      });
      Columns[0].Editable = true;

      ShowHeader = true;
      AllowColumnReordering = false;
      
      Columns.Add(new GridColumn {
        HeaderText = "SKU",
        DataCell = new PaddedTextCell("SKU"),
        Sortable = false,
        Resizable = false,
      });

      Columns.Add(new GridColumn {
        HeaderText = "Quantity",
        DataCell = new PaddedTextCell("Quantity"),
        Sortable = false,
        Resizable = false,
      });

      Columns.Add(new GridColumn {
        HeaderText = "Date",
        DataCell = new PaddedTextCell("Date"),
        Sortable = false,
        Resizable = false,
      });

      Columns.Add(new GridColumn {
        HeaderText = "Price",
        DataCell = new PaddedTextCell("Price"),
        Sortable = false,
        Resizable = false,
      });

      Columns.Add(new GridColumn {
        HeaderText = "Name",
        DataCell = new PaddedTextCell("ItemName"),
        Sortable = false,
        AutoSize = true,
        Resizable = false
      });

      // Zero row height inside a 24-high control leaves room for the header strip alone.
      RowHeight = 0;
      Height = 24;

      CellClick += InventoryPrintItemHeader_CellClick;
    }

    private void InventoryPrintItemHeader_CellClick(object sender, GridCellMouseEventArgs e) {
      // A click whose x position is at most 32, the check column's width, counts as a click on the
      // check column.
      if( e.Location.X <= 32 ) {
        CheckClicked?.Invoke(this, e);
      }
    }

    public void ShowInventory(List<InventoryPrintItem> PrintItems) {
      // The list is copied into a new collection, so later changes to the caller's list are not
      // shown here.
      FilteredCollection = new ObservableCollection<InventoryPrintItem>(PrintItems);
      DataStore = FilteredCollection;
    }

    public override IEnumerable<object> SelectedItems {
      get {
        return null;
      }
    }
  }
}
