/*
 * Hosts one signed-in consignor's inventory view together with its filter controls, action buttons
 * and account labels. The filter drop-down and the created-since picker are turned into
 * InventorySearchOptions and passed to the embedded ConsignorInventoryPanel. That panel reports
 * back when a search starts, which is used to sync the picker, and when its grid selection
 * changes, which is used to refresh the print and mark-as-printed buttons. Printing and signing
 * out are raised as events for an outside owner to handle, while marking items as printed is sent
 * directly to PrintedNotificationService once the user confirms.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using BrisaLio.TPS.Common;
using NorraLia.Service;
using NorraLia.Domain;
using Eto.Serialization.Xaml;
using static NorraLia.Components.ConsignorInventoryPanel;

namespace NorraLia.Components
{
    public class ConsignorPanel : Panel
    {
        /// <summary>
        /// Assigned by XamlReader.Load, not in code, so it can only be used after the constructor's
        /// first line.
        /// </summary>
        private readonly ConsignorInventoryPanel ConsignorInventoryPanel;

        private Button PrintButton;
        private Button Refresh;
        private Button MarkAsPrinted;

        public DateTimePicker CreatedSince;
        public DropDown Filter;
        public Label LocationName;
        public Label ConsignorId;
        public LinkButton CreatedSinceClear;

        public event EventHandler<PrintInventoryEventArgs> OnPrintItems;
        public event EventHandler<ConsignorAccountSignOutArgs> OnConsignorAccountSignOut;

        public class PrintInventoryEventArgs : EventArgs
        {
            public List<InventoryPrintItem> PrintItems { get; private set; }
            public bool PrintTotalQuantity { get; private set; }

            public PrintInventoryEventArgs(List<InventoryPrintItem> items, bool printTotalQuantity)
            {
                PrintItems = items;
                PrintTotalQuantity = printTotalQuantity;
            }
        }

        public class ConsignorAccountSignOutArgs : EventArgs
        {
            public ConsignorAccount ConsignorAccount { get; private set; }

            public ConsignorAccountSignOutArgs(ConsignorAccount consignorAccount) => ConsignorAccount = consignorAccount;
        }

        public ConsignorAccount ConsignorAccount { get; private set; }

        public ConsignorPanel(ConsignorAccount consignorAccount)
        {
            XamlReader.Load(this);

            // Prevents picking a created-since date later than the moment the panel was built.
            CreatedSince.MaxDate = DateTime.Now;
            Filter.SelectedIndex = 1;

            CreatedSinceClear.Visible = false;

            ConsignorAccount = consignorAccount;
            // The account must be set before Search below, because the inventory panel passes it
            // to InventoryService.LoadInventory.
            ConsignorInventoryPanel.ConsignorAccount = ConsignorAccount;
            ConsignorInventoryPanel.ConsignorPanelGrid.SelectedItemsChanged += ConsignorPanelGrid_SelectedItemsChanged;
            ConsignorInventoryPanel.OnInventorySearch += ConsignorInventoryPanel_OnInventorySearch;
            // Sets the print button text and enabled states for the empty selection before any
            // data loads.
            UpdateSelectedItems();
            Search();

            LocationName.Text = consignorAccount.Store;
            ConsignorId.Text = consignorAccount.AssignedId;
        }

        private void ConsignorInventoryPanel_OnInventorySearch(object sender, InventorySearchEventArgs e)
        {
            // Raised from the inventory panel's background task, so the picker update is
            // marshalled onto the UI thread.
            Application.Instance.Invoke(() => { CreatedSince.Value = e.InventorySearchOptions.CreatedSince; });
        }

        /// <summary>
        /// Locks the filter inputs and refresh while a search runs; when the search finishes, the
        /// button states are recomputed from the current selection instead of simply being
        /// re-enabled.
        /// </summary>
        public void SearchStatusChanged(object sender, SearchStatusEventArgs eventArgs)
        {
            Application.Instance.Invoke(() =>
            {
                CreatedSince.Enabled = !eventArgs.SearchStatus;
                Filter.Enabled = !eventArgs.SearchStatus;
                Refresh.Enabled = !eventArgs.SearchStatus;
                if (eventArgs.SearchStatus)
                {
                    PrintButton.Enabled = false;
                    MarkAsPrinted.Enabled = false;
                }
                else
                {
                    UpdateSelectedItems();
                }
            });
        }

        private void Filter_SelectedValueChanged(object sender, EventArgs e)
        {
            // Marking as printed only makes sense for the not-yet-printed listing, so the button
            // is shown only for that filter key.
            MarkAsPrinted.Visible = Filter.SelectedKey == "NoLabelPrinted";
            Search();

        }

        private void CreatedSinceClearClicked(object sender, EventArgs e)
        {
            // Clearing the date removes the created-since limit, and the clear link is hidden
            // because there is nothing left to clear.
            CreatedSince.Value = null;
            CreatedSinceClear.Visible = false;
        }


        private void ConsignorPanelGrid_SelectedItemsChanged(object sender, EventArgs e)
        {
            UpdateSelectedItems();
        }

        private void UpdateSelectedItems()
        {
            var count = ConsignorInventoryPanel.SelectedPrintItems.Count;
            PrintButton.Enabled = count > 0;
            // For example, with 3 checked rows under the "NoLabelPrinted" filter, both buttons are
            // enabled and the print button reads "Print 3 items"; with 0 rows the button reads
            // "Select Items To Print" and is disabled.
            MarkAsPrinted.Enabled = count > 0 && Filter.SelectedKey == "NoLabelPrinted";
            switch (count)
            {
                case 0:
                    PrintButton.Text = "Select Items To Print";
                    break;
                case 1:
                    PrintButton.Text = $"Print Item";
                    break;
                default:
                    PrintButton.Text = $"Print {ConsignorInventoryPanel.SelectedPrintItems.Count} items";
                    break;
            }
        }

        public void Search()
        {
            // Any filter key other than "NoLabelPrinted" yields NoLabelPrinted false; a null
            // picker value means no date limit.
            var searchOptions = new InventoryService.InventorySearchOptions
            {
                NoLabelPrinted = Filter.SelectedKey == "NoLabelPrinted", // boolean to denote all printed or not printed
                CreatedSince = CreatedSince.Value
            };

            ConsignorInventoryPanel.Search(searchOptions);
        }

        private void CreatedSince_ValueChanged(object sender, EventArgs e)
        {
            // The clear link is shown only while a date is set.
            CreatedSinceClear.Visible = CreatedSince.Value.HasValue;
            Search();
        }

        /// <summary>
        /// Sends the currently checked items with PrintTotalQuantity set to true.
        /// </summary>
        protected void HandleClickPrint(object sender, EventArgs e) => OnPrintItems?.Invoke(this, new PrintInventoryEventArgs(ConsignorInventoryPanel.SelectedPrintItems, true));

        protected void HandleMarkAsPrinted(object sender, EventArgs e)
        {
            var selectedItemCount = ConsignorInventoryPanel.SelectedPrintItems.Count;
            var itemStatement = "";
            switch (selectedItemCount)
            {
                case 0:
                    // Returns with no dialog when nothing is selected.
                    return;
                case 1:
                    itemStatement = $"this item";
                    break;
                default:
                    itemStatement = $"these {ConsignorInventoryPanel.SelectedPrintItems.Count} items";
                    break;
            }
            // Only an explicit Yes goes ahead; any other dialog result cancels.
            if (MessageBox.Show($"Are you sure you want to mark {itemStatement} as printed?", "Just Checking", MessageBoxButtons.YesNo, MessageBoxType.Information, MessageBoxDefaultButton.Default) != DialogResult.Yes)
                return;
            PrintedNotificationService.NotifyPrintedInventory(ConsignorAccount, ConsignorInventoryPanel.SelectedPrintItems, false, "None");
        }

        protected void HandleSignOut(object sender, EventArgs e) => OnConsignorAccountSignOut?.Invoke(this, new ConsignorAccountSignOutArgs(ConsignorAccount));
    }
}
