/*
 * A borderless, read-only-text grid of inventory print items with a check-box column followed by
 * SKU, quantity, date, price and name columns. A row counts as selected when the item's Check
 * value is true, not when the row is selected in the grid. ShowInventory loads a new list and
 * subscribes to each item's PropertyChanged, and every change is re-raised as SelectedItemsChanged
 * for the owning panel. The grid is sized to show all of its rows, and mouse-wheel input scrolls
 * the parent Scrollable. ToggleCheck sets every row's Check value in one step.
 */
using System.Collections.Generic;
using Eto.Forms;
using System;
using System.Linq;
using Eto.Drawing;
using System.ComponentModel;
using System.Threading.Tasks;
using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using System.Collections.ObjectModel;

namespace NorraLia.Components
{

    public class InventoryPrintItemGrid : GridView
    {
        private Collection<InventoryPrintItem> FilteredCollection;

        public event EventHandler SelectedItemsChanged;


        public InventoryPrintItemGrid()
        {
            Border = BorderType.None;
            Columns.Add(new GridColumn
            {
                DataCell = new CheckBoxCell("Check"),
                AutoSize = true,
                Resizable = false,
                Editable = false,
                Width = 32,

            });
            // Created with Editable false and then made editable, so that clicking a check box
            // changes the item's Check value.
            Columns[0].Editable = true;

            ShowHeader = false;

            Columns.Add(new GridColumn
            {
                HeaderText = "SKU",
                DataCell = new PaddedTextCell("SKU"),
                Sortable = false,
                Resizable = false
            });

            Columns.Add(new GridColumn
            {
                HeaderText = "Quantity",
                DataCell = new PaddedTextCell("Quantity"),
                Sortable = false,
                Resizable = false
            });

            Columns.Add(new GridColumn
            {
                HeaderText = "Date",
                DataCell = new PaddedTextCell("Date"),
                Sortable = false,
                Resizable = false
            });

            Columns.Add(new GridColumn
            {
                HeaderText = "Price",
                DataCell = new PaddedTextCell("Price"),
                Sortable = false,
                Resizable = false
            });

            Columns.Add(new GridColumn
            {
                HeaderText = "Name",
                DataCell = new PaddedTextCell("ItemName"),
                Sortable = false,
                AutoSize = true,
                Resizable = false
            });

            AllowColumnReordering = false;
            // ShowInventory uses this value to size the grid to its rows.
            RowHeight = 28;

            MouseWheel += InventoryPrintItemGrid_MouseWheel;
    }

        private void InventoryPrintItemGrid_MouseWheel(object sender, MouseEventArgs e)
        {
            e.Handled = false;
            var parent = Parent as Scrollable;
            // Scrolls the parent Scrollable by 25 pixels per wheel unit, upward for a positive
            // delta; this handler assumes the parent is a Scrollable.
            parent.ScrollPosition = new Point(parent.ScrollPosition.X, parent.ScrollPosition.Y - (int)e.Delta.Height * 25);
        }

        public void ShowInventory(List<InventoryPrintItem> PrintItems)
        {
            // The list is copied into a new collection, so later adding or removing items in the
            // caller's list does not change the grid.
            FilteredCollection = new ObservableCollection<InventoryPrintItem>(PrintItems);
            DataStore = FilteredCollection;

            foreach (InventoryPrintItem printItem in PrintItems)
                printItem.PropertyChanged += PrintItem_PropertyChanged;


            // With the height covering every row, the enclosing Scrollable does all the scrolling:
            // 4 items give 28 × 4 = 112 pixels, and 0 items give 1 pixel.
            Height = Math.Max(1, RowHeight * PrintItems.Count);
            // Raised after the data is replaced so the owning panel recounts the selection from
            // the new items' Check values.
            SelectedItemsChanged?.Invoke(this, new EventArgs());
            
        }

        private void PrintItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on an item is treated as a possible selection change.
            SelectedItemsChanged?.Invoke(this, new EventArgs());
        }

        public List<InventoryPrintItem> SelectedPrintItems
        {
            get
            {
                // Before any inventory has been shown, the selection is an empty list.
                if (FilteredCollection == null) return new List<InventoryPrintItem>();
                List<InventoryPrintItem> SelectedItems = new List<InventoryPrintItem>();
                foreach (var row in FilteredCollection)
                {
                    if (row.Check == true)
                    {
                        SelectedItems.Add(row);
                    }
                }
                return SelectedItems;
            }
        }


        /// <summary>
        /// Row selection is not exposed; SelectedPrintItems, which is driven by Check, is the
        /// selection the callers use.
        /// </summary>
        public override IEnumerable<object> SelectedItems => null;

        internal void ToggleCheck()
        {
            // If a cell is being edited, the toggle click only cancels that edit.
            if (IsEditing)
            {
                CancelEdit();
                return;
            }

            int numChecked = 0;

            foreach(InventoryPrintItem item in this.FilteredCollection)
            {
                var isChecked = item.Check != null ? item.Check.Value : false;

                numChecked += isChecked ? 1 : 0;
            }

            // Checks all rows unless more than half are checked, in which case all are cleared.
            // With 7 rows, 7 / 2 = 3, so 3 checked leads to checking all and 4 checked leads to
            // clearing all.
            bool check = numChecked <= FilteredCollection.Count / 2;

            foreach (var item in this.FilteredCollection)
            {
                item.Check = (check);
            }
            // The reload is queued onto the UI thread so the grid redraws the new check states
            // after this handler has returned.
            Task.Run(() =>
            {

                Application.Instance.Invoke(() =>
                {
                    ReloadData(0);
                });
            });

        }

    }
}
