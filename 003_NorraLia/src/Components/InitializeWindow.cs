/*
 * A startup dialog that downloads the print-server configuration and starts the print service,
 * showing progress text along the way. Initialization runs on a background task when the dialog
 * finishes loading, and again each time Retry is clicked. The outcome arrives separately through
 * the print server's InitializeResult event: success closes the dialog and failure swaps to the
 * error panel. That handler is removed when the dialog closes, and the Close button stops the
 * service and ends the process.
 */
using NorraLia.Images;
using NorraLia.Service;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Cross;
using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using System;
using System.Threading.Tasks;

namespace NorraLia.Components
{
    class InitializeWindow : Dialog
    {
        private Label InitStatus;
        private Label ErrorText;
        private TableLayout StatusPanel;
        private TableLayout ErrorPanel;

        private ConfigurationService configurationService = new ConfigurationService();
        private PrintService printService = PrintService.Instance;

        public InitializeWindow()
        {
            XamlReader.Load(this);
            printService.PrintServer.InitializeResult += PrintServer_InitializeResult;
            Closing += InitializeWindow_Closing;
        }

        private void InitializeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribed so that a result arriving after the dialog has closed does not touch
            // this window.
            printService.PrintServer.InitializeResult -= PrintServer_InitializeResult;
        }

        private void CloseClicked(object sender, EventArgs e)
        {
            Close();
            printService.Stop();
            // Ends the whole process, not just this dialog.
            Environment.Exit(0);
        }

        private void RetryInitialization(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                DoInitialization();
            });
            // Switches back to the status view right away while the retry runs in the background.
            StatusPanel.Visible = true;
            ErrorPanel.Visible = false;
            ErrorText.Text = "";
        }

        private void Background_Paint(object sender, PaintEventArgs e)
        {
            // Drawn 40 pixels to the left of the control's origin.
            e.Graphics.DrawImage(AppIcons.Background, new Point(-40, 0));
        }

        private void InitializeWindow_LoadComplete(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                DoInitialization();
            });
        }

        private void DoInitialization()
        {
            Application.Instance.Invoke(() =>
            {
                InitStatus.Text = "Downloading Latest Print Server Configuration";
            });
            // The download result does not stop the sequence; the print service is started either
            // way.
            if (!configurationService.DownloadConfiguration())
            {
            }


            Application.Instance.Invoke(() =>
            {
                InitStatus.Text = "Starting Print Service";
            });
            var errors = printService.Start();
            // A null or empty error set ends the method; completion is then reported through the
            // InitializeResult event.
            if (errors == null || errors.Count == 0)
            {
                return;
            }
            Application.Instance.Invoke(() =>
            {
                // Start errors are shown in the status label, not in the error panel.
                InitStatus.Text = errors.DisplayString;
            });
        }

        private void PrintServer_InitializeResult(object sender, PrintServerResultEventArgs e)
        {
            if(e.Result == PrintServerResult.Success)
            {
                Application.Instance.Invoke(() =>
                {
                    Close();
                });
            }
            else
            {
                // ShowError does its own UI-thread marshalling, so it can be called directly from
                // this event handler.
                ShowError(e.PrintServerErrors.DisplayString);
            }
        }

        private void ShowError(string error)
        {
            Application.Instance.Invoke(() =>
            {
                StatusPanel.Visible = false;
                ErrorPanel.Visible = true;
                ErrorText.Text = error;
            });
        }
    }

}
