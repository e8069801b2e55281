/*
 * Main window of a label-printing app. It picks an editing panel for the consignor account chosen
 * in the account list and opens a print window for items sent from that panel. Menu handlers send
 * commands to one printer through the shared PrintService instance. Text styles must be registered
 * before the XAML layout is loaded. The first-run window is shown modally once loading completes.
 */
using System;
using NorraLia.Components;
using NorraLia.Service;
using System.Collections.Generic;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.PrintServer;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using Size = Eto.Drawing.Size;
using NorraLia.Domain;

namespace NorraLia
{
    public class MainForm : Eto.Forms.Form
    {
        /// <summary>
        /// Shared singleton, so restarts and printer commands act on the same print system the
        /// other windows use.
        /// </summary>
        private PrintService ps = PrintService.Instance;
        /// <summary>
        /// Filled from the XAML by XamlReader.Load; sign-in and sign-out requests from the content
        /// panels are forwarded to it.
        /// </summary>
        private ConsignorAccountPanel ConsignorAccountPanel;
        /// <summary>
        /// Holds exactly one panel at a time, swapped on each consignor selection.
        /// </summary>
        private Panel ContentPanel;

        public MainForm()
        {
            // Styles go first so that controls created by the XAML load below can find the named
            // styles they reference.
            PrintAppStyles.CreateStyles();
            XamlReader.Load(this);
            LoadComplete += MainForm_LoadComplete;
        }

        private void MainForm_LoadComplete(object sender, EventArgs e)
        {
            var initializeWindow = new InitializeWindow();

            // get bounds from parent and size of child
            initializeWindow.Location = new Eto.Drawing.Point(
                Location.X + (ClientSize.Width - initializeWindow.Width) / 2,
                Location.Y + (ClientSize.Height - initializeWindow.Height) / 2
            );

            initializeWindow.ShowModal(this);
        }

        protected void HandleConsignorSelected(object sender, ConsignorAccountPanel.ConsignorAccountEventArgs e)
        {
            // A selection without an item leaves the current panel in place.
            if (e.ConsignorAccountItem == null) return;
            ConsignorAccount consignorAccount = e.ConsignorAccountItem.ConsignorAccount;

            // delete the content panel's content
            ContentPanel.RemoveAll();

            // The flag picks the sign-in form for a new account instead of the editor for an
            // existing one.
            if (e.ConsignorAccountItem.CreateNewConsignor)
            {
                AddConsignorPanel addConsignorPanel = new AddConsignorPanel();
                // A successful sign-in is passed to the account list, which owns the signed-in
                // accounts.
                addConsignorPanel.OnConsignorAccountSignIn += AddConsignorPanel_OnConsignorAccountSignIn;
                ContentPanel.Content = addConsignorPanel;

            }
            else
            {
                var consignorPanel = new ConsignorPanel(consignorAccount);
                consignorPanel.OnPrintItems += ConsignorPanel_OnPrintItems;
                consignorPanel.OnConsignorAccountSignOut += ConsignorPanel_OnConsignorAccountSignOut;
                ContentPanel.Content = consignorPanel;
            }

        }

        private void AddConsignorPanel_OnConsignorAccountSignIn(object sender, AddConsignorPanel.ConsignorAccountSignInArgs e)
        {
            ConsignorAccountPanel.SignIn(e.ConsignorAccount);
        }

        private void ConsignorPanel_OnConsignorAccountSignOut(object sender, ConsignorPanel.ConsignorAccountSignOutArgs e)
        {
            ConsignorAccountPanel.SignOut(e.ConsignorAccount);
        }

        private void ConsignorPanel_OnPrintItems(object sender, ConsignorPanel.PrintInventoryEventArgs e)
        {
            // Each item is rebuilt through its constructor into a new list, so the print window
            // gets its own list.
            List<InventoryPrintItem> printItems = new List<InventoryPrintItem>();

            foreach (InventoryPrintItem printItem in e.PrintItems)
            {
                printItems.Add(new InventoryPrintItem(printItem));
            }

            // Insets the dialog 50 px on each side but keeps it at least 320x320, e.g. a 1000x700
            // window gives 900x600 at Left+50, Top+50, and a 400-wide window gives 320, not 300.
            int offset = 50;
            Rectangle windowBounds = new Rectangle(Bounds);
            windowBounds.Left += offset;
            windowBounds.Top += offset;
            windowBounds.Width = Math.Max(Width - (offset * 2), 320);
            windowBounds.Height = Math.Max(Height - (offset * 2), 320);

            // Only a ConsignorPanel subscribes to this handler, and it is the panel placed in
            // ContentPanel when the selection is made.
            ConsignorPanel consignorPanel = ContentPanel.Content as ConsignorPanel;
            var printLabelWindow = new PrintLabelWindow(consignorPanel.ConsignorAccount, printItems);

            printLabelWindow.DisplayMode = DialogDisplayMode.Attached;
            printLabelWindow.Bounds = new Rectangle(windowBounds);
            printLabelWindow.ShowModal();
        }

        protected void HandleCantFindPrinter(object sender, EventArgs e)
        {
            MessageBox.Show(
                "Turn off the priner, wait 10 seconds, and turn on the printer again.  If the printer is still not found, restart your computer.",
                "I can't my find printer",
                MessageBoxType.Information
                );
        }

        protected void HandleRestartPrintSystem(object sender, EventArgs e)
        {
            // Restarts the whole print system, not just one printer.
            ps.Restart();
        }

        protected void HandleFactoryResetPrinter(object sender, EventArgs e)
        {
            int Status;
            string Message;

            // Each printer command below targets the printer named "CAPrinter".
            ps.PrintServer.FactoryResetTagPrinter("CAPrinter", out Status, out Message);
        }

        protected void HandleRestartPrinter(object sender, EventArgs e)
        {
            int Status;
            string Message;

            ps.PrintServer.ResetTagPrinter("CAPrinter", out Status, out Message);
        }

        protected void HandleCalibratePrinter(object sender, EventArgs e)
        {
            int Status;
            string Message;

            ps.PrintServer.AutoSenseTagPrinter("CAPrinter", out Status, out Message);
        }

        protected void HandleSetDensity(object sender, EventArgs e)
        {
            int Status;
            string Message;
            int density = 15;

            // Maps the menu item's caption to a density from 5 to 25 in steps of 5; a caption not
            // listed keeps the default of 15.
            ButtonMenuItem menuItem = sender as ButtonMenuItem;
            switch (menuItem.Text)
            {
                case "Very Light":
                    density = 5;
                    break;
                case "Light":
                    density = 10;
                    break;
                case "Medium":
                    density = 15;
                    break;
                case "Dark":
                    density = 20;
                    break;
                case "Very Dark":
                    density = 25;
                    break;
            }
            ps.PrintServer.SetDensityTagPrinter("CAPrinter", density, out Status, out Message);
        }


        protected void HandleAbout(object sender, EventArgs e)
        {
            AboutDialog about = new AboutDialog
            {
                Copyright = "© 2020 Peldatia. All rights reserved.",
                ProgramName = "NorraLia",
                Website = new Uri("https://printapp.example/"),
                ProgramDescription = "Print your inventory from your BrimeTor account.  Icons provided by https://icons8.com/",
                Version = ServiceConfig.Version
            };

            // Shown modally over the main window.
            about.ShowDialog(this);
        }
        protected void HandleQuit(object sender, EventArgs e)
        {
            Application.Instance.Quit();
        }
    }

    /// <summary>
    /// Registers named text styles: "default" sets the text colour; the others set system-font
    /// sizes from 7 to 24 pt, and "login" also fixes the height at 31.
    /// </summary>
    class PrintAppStyles
    {
        public static void CreateStyles()
        {
            Style.Add<TextControl>("default", handler =>
            {
                handler.TextColor = Color.FromRgb(0x7FFFFFFF);
            });


            Style.Add<TextControl>("xl", handler =>
            {
                handler.Font = new Eto.Drawing.Font(SystemFont.Default, 24);
            });

            Style.Add<TextControl>("lg", handler =>
            {
                handler.Font = new Eto.Drawing.Font(SystemFont.Default, 16);
            });

            Style.Add<TextControl>("md", handler =>
            {
                handler.Font = new Eto.Drawing.Font(SystemFont.Default, 13);
            });

            Style.Add<TextControl>("xs", handler =>
            {
                handler.Font = new Eto.Drawing.Font(SystemFont.Default, 7);
            });

            Style.Add<TextControl>("login", handler =>
            {
                handler.Font = new Eto.Drawing.Font(SystemFont.Default, 13);
                handler.Height = 31;
            });


        }
    }
}
