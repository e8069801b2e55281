/*
 * Shows a progress window with a main label, a wait label and a document counter label, owned by
 * the MainForm passed in. Every update is marshalled onto the Avalonia UI thread with
 * Dispatcher.UIThread.Invoke, so worker threads can call these methods directly. Exceptions are
 * logged and not rethrown, so a failed update leaves the previous text or colour in place. Text
 * comes either from built-in resources or from the language XML that MainForm supplies.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using NLog;
using System;
using QuataVik.Services.Logging;
using QuataVik.Properties;
using System.Resources;

namespace QuataVik.Legacy {
    public class InfoDlg : Window {
        static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
        readonly MainForm _mainForm;
        Label _lblMain = new();
        Label _lblWait = new();
        internal Label LblDocument = new();

        public InfoDlg(MainForm mForm) {
            this._mainForm = mForm;
            InitializeIfNeeded();
        }

        /// <summary>
        /// Uses the main form's current language.
        /// </summary>
        internal void LocalizeDialog() {
            LocalizeDialog(_mainForm.CurrentLanguage);
        }

        internal void LocalizeDialog(string lng) {
            try {
                Dispatcher.UIThread.Invoke(() => {
                    // The built-in resources are used when the form asks for them or when the
                    // language XML cannot be obtained; otherwise the strings are looked up in the
                    // XML by key and language.
                    bool bResource = _mainForm.UseLocalResources;
                    XmlData xmlReader = null;
                    var bResult = _mainForm.GetXmlObject(XmlFile.Language, ref xmlReader);

                    if (!bResult) bResource = true;

                    if (bResource) {
                        _lblMain.Content = Properties.Resources.INFO_DLG_MAIN;
                        _lblWait.Content = Properties.Resources.INFO_DLG_WAIT;
                    } else {
                        _lblMain.Content = _mainForm.ExFunc.GetXmlLocalizedString(xmlReader, "INFO_DLG_MAIN", lng);
                        _lblWait.Content = _mainForm.ExFunc.GetXmlLocalizedString(xmlReader, "INFO_DLG_WAIT", lng);
                    }
                });
            } catch (Exception ex) {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Example: (3, 10) shows "3 / 10" and makes the label visible in case it was hidden.
        /// </summary>
        internal void SetInfoDlgText(int cDocCount, int maxDocCount) {
            try {
                Dispatcher.UIThread.Invoke(() => {
                    LblDocument.Content = $"{cDocCount} / {maxDocCount}";
                    LblDocument.IsVisible = true;
                });
            } catch (Exception ex) {
                logger.Error(ex);
            }
        }

        internal void SetInfoDlgText(string infoMsg) {
            try {
                Dispatcher.UIThread.Invoke(() => {
                    LblDocument.Content = infoMsg;
                    LblDocument.IsVisible = true;
                });
            } catch (Exception ex) {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Success paints all labels green and failure paints them crimson.
        /// </summary>
        internal void SetComplete(bool bSuccess) {
            var color = bSuccess ? System.Drawing.Color.Green : System.Drawing.Color.Crimson;
            SetComplete(color);
        }

        /// <summary>
        /// The System.Drawing colour is copied channel by channel, alpha included, into an Avalonia
        /// brush. Each of the three labels gets its own brush and is asked to repaint.
        /// </summary>
        internal void SetComplete(System.Drawing.Color lColor) {
            try {
                Dispatcher.UIThread.Invoke(() => {
                    _lblMain.Foreground = new SolidColorBrush(Color.FromArgb(lColor.A, lColor.R, lColor.G, lColor.B));
                    _lblMain.InvalidateVisual();
                    _lblWait.Foreground = new SolidColorBrush(Color.FromArgb(lColor.A, lColor.R, lColor.G, lColor.B));
                    _lblWait.InvalidateVisual();
                    LblDocument.Foreground = new SolidColorBrush(Color.FromArgb(lColor.A, lColor.R, lColor.G, lColor.B));
                    LblDocument.InvalidateVisual();
                });
            } catch (Exception ex) {
                logger.Error(ex);
            }
        }
    }
}
