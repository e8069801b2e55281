/*
 * Shows one consignor's inventory in a grid, switching between loading, error, empty and result
 * panels as an inventory search runs. Search runs on a background task: it marks the panel as
 * searching, shows the loading panel, announces the options through OnInventorySearch, loads items
 * through InventoryService and then shows an error or the items. Every UI change is marshalled
 * onto the UI thread through Application.Instance.Invoke. The Searching flag is the shared state:
 * it blocks a second search from starting while one is in flight, and each change to it is
 * reported through SearchStatusChanged.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Drawing;
using System.Globalization;
using BrisaLio.TPS.Common;
using NorraLia.Service;
using NorraLia.Domain;
using System.Collections.ObjectModel;
using Eto.Serialization.Xaml;

namespace NorraLia.Components
{
    public class ConsignorInventoryPanel : Panel
    {
        private ObservableCollection<InventoryPrintItem> filteredCollection;
        private Container LoadingPanel;
        private Container ErrorPanel;
        private Container EmptyPanel;
        private Container AllCaughtUpPanel;
        private Container NoInventoryPanel;
        private Container InventoryPanel;
        private Label ErrorText;
        /// <summary>
        /// The state panels this control switches between; ShowControl makes one of them visible
        /// and hides the rest, so a new state panel has to be added to this array in the
        /// constructor.
        /// </summary>
        private Control[] Panels;
        private Color Black = Color.FromRgb(int.Parse("3A3C3F", NumberStyles.HexNumber));
        public InventoryPrintItemHeader ConsignorPanelHeader { get; private set; }
        public InventoryPrintItemGrid ConsignorPanelGrid { get; private set; }

        public event EventHandler<SearchStatusEventArgs> SearchStatusChanged;
        public event EventHandler<InventorySearchEventArgs> OnInventorySearch;
        /// <summary>
        /// Setting this raises SearchStatusChanged on every assignment, including from the
        /// background search task, so handlers have to marshal their UI work themselves.
        /// </summary>
        private bool Searching
        {
            get => _searching;
            set
            {
                _searching = value;
                SearchStatusChanged?.Invoke(this, new SearchStatusEventArgs(_searching));
            }
        }
        private bool _searching = false;
        ConsignorAccount consignorAccount;
        public ConsignorAccount ConsignorAccount
        {
            get => consignorAccount;
            internal set => consignorAccount = value;
        }

        public class SearchStatusEventArgs : EventArgs
        {
            public bool SearchStatus { get; private set; }

            public SearchStatusEventArgs(bool SearchStatus) => this.SearchStatus = SearchStatus;
        }

        public class InventorySearchEventArgs : EventArgs
        {
            public InventoryService.InventorySearchOptions InventorySearchOptions { get; private set; }

            public InventorySearchEventArgs(InventoryService.InventorySearchOptions InventorySearchOptions) => this.InventorySearchOptions = InventorySearchOptions;
        }

        private void HandleSearch(object sender, EventArgs args)
        {
            // Reruns the last search with the options stored in currentOptions.
            Search(currentOptions);
        }

        private void ResetSearch(object sender, EventArgs args)
        {
            // Other fields keep the defaults of a new InventorySearchOptions, so only the
            // created-since date is explicitly dropped.
            var inventorySearchOptions = new InventoryService.InventorySearchOptions { CreatedSince = null };
            Search(inventorySearchOptions);
        }

        public void Search(InventoryService.InventorySearchOptions inventorySearchOptions)
        {
            // The work runs off the UI thread; every visual change inside goes through the Show*
            // helpers, which invoke onto the UI thread.
            Task.Run(async () =>
            {
                // A search started while another is running is dropped rather than queued.
                if (Searching)
                {
                    return;
                }
                try
                {
                    Searching = true;
                    ShowLoading();

                    // Stored before loading so that HandleSearch can later repeat this exact
                    // query.
                    currentOptions = inventorySearchOptions;
                    // Raised before the load completes so listeners, such as the date picker in
                    // ConsignorPanel, reflect the new options right away.
                    OnInventorySearch?.Invoke(this, new InventorySearchEventArgs(currentOptions));

                    
                    ServiceResult < List < InventoryPrintItem >> result = await InventoryService.LoadInventory(ConsignorAccount, inventorySearchOptions);
                    {
                        // A failed service result shows the service's own error text and skips
                        // ShowInventory.
                        if (!result.Success)
                        {
                            ShowError(result.Error);
                            return;
                        }
                    }



                    ShowInventory(inventorySearchOptions, result.Data);
                }
                catch (Exception)
                {
                    // Any exception from the load, as opposed to a failed result, ends in this
                    // fixed message.
                    ShowError("Failed to connect to BrimeTor");
                }
                finally
                {
                    // Runs on every exit path, including the early return after an error, so the
                    // controls tied to SearchStatusChanged are re-enabled.
                    Searching = false;
                }
            });
        }

        public void ToggleFields(bool enabled)
        {
        }

        private InventoryService.InventorySearchOptions currentOptions = new InventoryService.InventorySearchOptions();

        public ConsignorInventoryPanel()
        {
            // Fills the named container, label and grid fields from the matching XAML, so every
            // use of them below depends on this call coming first.
            XamlReader.Load(this);

            ErrorText.TextColor = Color.FromRgb(int.MaxValue);


            // Clicking the header's check box toggles all rows in the grid.
            ConsignorPanelHeader.CheckClicked += ConsignorPanelHeader_CheckClicked;

            // Built after XamlReader.Load, because before that the panel fields are still null.
            Panels = new Control[] {InventoryPanel,AllCaughtUpPanel,NoInventoryPanel,LoadingPanel, ErrorPanel, EmptyPanel };

        }

        private void ConsignorPanelHeader_CheckClicked(object sender, EventArgs e)
        {
            ConsignorPanelGrid.ToggleCheck();
        }

        public List<InventoryPrintItem> SelectedPrintItems => ConsignorPanelGrid.SelectedPrintItems;

        private void ShowLoading()
        {
            Application.Instance.Invoke(() =>
            {
                ShowControl(LoadingPanel);
            });
        }

        private void ShowInventory(InventoryService.InventorySearchOptions inventorySearchOptions, List<InventoryPrintItem> PrintItems)
        {
            Application.Instance.Invoke(() =>
            {
                // The grid and header still get the empty list so that any earlier rows and
                // selection are cleared.
                if (PrintItems.Count == 0)
                {
                    ConsignorPanelGrid.ShowInventory(PrintItems);
                    ConsignorPanelHeader.ShowInventory(PrintItems);

                    // With the not-yet-printed filter and no date limit, an empty result means
                    // every label has been printed; with any other combination it simply means no
                    // matches.
                    if (inventorySearchOptions.NoLabelPrinted && !inventorySearchOptions.CreatedSince.HasValue)
                    {
                        ShowControl(AllCaughtUpPanel);
                    }
                    else
                    {
                        ShowControl(NoInventoryPanel);
                    }
                        
                }
                else
                {
                    ShowControl(InventoryPanel);
                    ConsignorPanelGrid.ShowInventory(PrintItems);
                    ConsignorPanelHeader.ShowInventory(PrintItems);
                }
                
            });
        }

        private void ShowError(string error)
        {
            Application.Instance.Invoke(() =>
            {
                ErrorText.Text = error;
                ShowControl(ErrorPanel);
            });
        }

        private void ShowEmpty()
        {
            Application.Instance.Invoke(() =>
            {
                ShowControl(EmptyPanel);
            });
        }

        private void ShowControl(Control control)
        {
            // Visibility is set for every panel in a single pass, so exactly one is visible; a
            // control that is not in Panels would hide them all.
            foreach(var panel in Panels)
                panel.Visible = panel == control;
        }
    }

}
