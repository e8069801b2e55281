/*
 * Finds the X.509 certificate used for signing or for showing certificate details, mostly from the
 * operating system's personal certificate store. Every GetCerfificate and
 * GetCertificateSelectionResult overload converts its process info to CertProcessInfo and ends in
 * the three-argument GetCertificateSelectionResult. That method tries, in order, a unit-test
 * certificate, the saved thumbprint, the only certificate in the store, and finally an in-window
 * picker, and writes the chosen thumbprint back into certProcInfo. Most of its returns pass
 * through a local Complete step, which records the audit snapshot, stores the remember-selection
 * preference (runtime config plus registry) and logs timing. The always-prompt preference is read
 * from runtime config first, then from the registry. The expiry check warns when 14 days or fewer
 * remain.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.VisualTree;
using QuataVik.Services.Runtime;
using QuataVik.Services.Logging;
using QuataVik.ViewModels;
using QuataVik.Models;
using System.Reactive.Disposables;


namespace QuataVik.Legacy
{
    /// <summary>
    /// Represents an object that handles certificate-related functionality.
    /// </summary>
    class CertFunc
    {
        /// <summary>
        /// Main form that supplies logging, runtime config, the view model and window events;
        /// several methods check it for null before use.
        /// </summary>
        private readonly MainForm _mainForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertFunc"/> class.
        /// </summary>
        /// <param name="mForm">The main form of the application.</param>
        internal CertFunc(MainForm mForm)
        {
            try
            {
                _mainForm = mForm;

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Views the information of a certificate.
        /// </summary>
        /// <param name="certProcInfo">The certificate process information.</param>
        /// <returns>True if the certificate information is successfully viewed; otherwise, false.</returns>
        internal async Task<bool> ViewCertificateInfo(CertProcessInfo certProcInfo)
        {
            // The result is true only when a certificate is resolved in info mode. False covers a
            // missing form, no certificate, or an exception, and the exception case also sets
            // ReturnValue to ErrorDataProcess.
            try
            {
                var mForm = _mainForm;
                if (mForm is null)
                {
                    logger.Error("MainForm is not initialized in ViewCertificateInfo.");
                    return false;
                }
                X509Certificate2 cCertificate = null;
                string cName = String.Empty;

                // inicializujeme podpisovy modul
                mForm.WriteLogItem(LogFlag.SignInit);
                // Passes bInfo = true, so only a saved-thumbprint match or a store holding one
                // certificate can succeed; info mode never opens the picker or the reselect
                // dialog.
                cCertificate = await GetCerfificate(cCertificate, certProcInfo, true);

                if (cCertificate != null)
                {
                    mForm.WriteLogItemStatus(LogFlag.Success);

                    // The name is logged only when one of FriendlyName, SimpleName or DnsName is
                    // non-empty; the method still returns true without it.
                    if (GetCertificateName(ref cCertificate, ref cName))
                    {
                        string[] certNameFlow = { cName };
                        mForm.WriteLogItem(LogFlag.SignCertificate, certNameFlow);
                    }

                    // Writes the subject under the "Certificate" key; the failure branch writes
                    // "0" under the same key instead.
                    mForm.IoFunc.WriteLogFile("Certificate", cCertificate.Subject);

                    mForm.WriteLogItem(LogFlag.SignCertificateInfo);
                    // The native dialog is optional; the method returns true whether or not it is
                    // shown.
                    if (mForm.RuntimeConfig.Get<bool>("Local:Ui:CertInfoNativeModal"))
                    {
                        ShowPlatformCertificateDialog(cCertificate);
                    }
                    return true;
                }
                else
                {
                    mForm.IoFunc.WriteLogFile("Certificate", "0");
                    mForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("Certificate not found for viewing.");
                    logger.Error("ViewCertificateInfo returning false.");
                    return false;
                }

            }
            catch (Exception ex)
            {
                // The constructor can leave _mainForm null, so the error status is written only
                // when a form exists.
                if (_mainForm is not null)
                {
                    _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                }

                logger.Error(ex);

                return false;
            }
        }

        /// <summary>
        /// On macOS, a trust object is built with the basic X509 policy and a modal NSAlert shows
        /// the subject name. On Windows, the CryptUI viewer opens with export disabled and no
        /// parent window. On other platforms nothing is shown.
        /// </summary>
        private static void ShowPlatformCertificateDialog(X509Certificate2 certificate)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                var cpolicy = MonoMac.Security.SecPolicy.CreateBasicX509Policy();
                var ctrust = new MonoMac.Security.SecTrust(certificate, cpolicy);
                var status = ctrust.Evaluate();

                MonoMac.AppKit.NSAlert cAlert = new MonoMac.AppKit.NSAlert
                {
                    MessageText = "Certificate Information",
                    InformativeText = certificate.SubjectName.Name,
                    AlertStyle = MonoMac.AppKit.NSAlertStyle.Informational
                };
                var rtnalert = cAlert.RunModal();
                return;
            }

            bool reload = false;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var viewstruct = new Vanara.PInvoke.CryptUI.CRYPTUI_VIEWCERTIFICATE_STRUCT();
                viewstruct.hwndParent = Vanara.PInvoke.HWND.NULL;
                // Win32 structures of this kind expect dwSize set to their own marshalled size
                // before the call.
                viewstruct.dwSize = (uint)Marshal.SizeOf(viewstruct);
                viewstruct.dwFlags = Vanara.PInvoke.CryptUI.CryptUIViewCertificateFlags.CRYPTUI_DISABLE_EXPORT;
                // On Windows, X509Certificate2.Handle is the native certificate context that the
                // CryptUI viewer needs.
                viewstruct.pCertContext = certificate.Handle;
                Vanara.PInvoke.CryptUI.CryptUIDlgViewCertificate(viewstruct, out reload);
            }
        }

        /// <summary>
        /// Retrieves the certificate based on the provided signature process information.
        /// </summary>
        /// <param name="cCertificate">The X509Certificate2 object.</param>
        /// <param name="signProcInfo">The SignProcessInfo object.</param>
        /// <returns>The retrieved certificate as an X509Certificate2 object.</returns>
        internal async Task<X509Certificate2> GetCerfificate(X509Certificate2 cCertificate, SignProcessInfo signProcInfo)
        {
            try
            {
                // Each GetCerfificate wrapper converts its own info type to CertProcessInfo, runs
                // selection with bInfo false and returns only the Certificate, turning any
                // exception into null.
                CertProcessInfo certProcInfo = signProcInfo;

                return (await GetCertificateSelectionResult(cCertificate, certProcInfo, false)).Certificate;

            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the certificate based on the provided certificate and prescription process information.
        /// </summary>
        /// <param name="cCertificate">The certificate.</param>
        /// <param name="prescriptionProcInfo">The prescription process information.</param>
        /// <returns>The retrieved certificate.</returns>
        internal async Task<X509Certificate2> GetCerfificate(X509Certificate2 cCertificate, PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                // Goes through the PrescriptionProcessInfo overload of
                // GetCertificateSelectionResult, which does the conversion and passes bInfo false.
                return (await GetCertificateSelectionResult(cCertificate, prescriptionProcInfo)).Certificate;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the certificate based on the provided certificate, e-prescription process information, and launches the CertificateSelect dialog if necessary.
        /// </summary>
        /// <param name="cCertificate">The certificate.</param>
        /// <param name="epoukazProcInfo">The e-prescription process information.</param>
        /// <returns>The retrieved certificate.</returns>
        internal async Task<X509Certificate2> GetCerfificate(X509Certificate2 cCertificate, EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                // Same path as the prescription wrapper, using the EpoukazProcessInfo overload.
                return (await GetCertificateSelectionResult(cCertificate, epoukazProcInfo)).Certificate;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the certificate based on the provided certificate and certificate process information.
        /// </summary>
        /// <param name="cCertificate">The certificate.</param>
        /// <param name="certProcInfo">The certificate process information.</param>
        /// <returns>The retrieved certificate.</returns>
        internal async Task<X509Certificate2> GetCerfificate(X509Certificate2 cCertificate, CertProcessInfo certProcInfo)
        {
            try
            {
                // Same as the three-argument overload called with bInfo false.
                return (await GetCertificateSelectionResult(cCertificate, certProcInfo, false)).Certificate;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieves a certificate based on the provided parameters.
        /// </summary>
        /// <param name="cCertificate">The existing certificate.</param>
        /// <param name="certProcInfo">The certificate process information.</param>
        /// <param name="bInfo">Indicates whether to retrieve the certificate for information purposes only.</param>
        /// <returns>The retrieved certificate, or null if no certificate is found.</returns>
        internal async Task<X509Certificate2> GetCerfificate(X509Certificate2 cCertificate, CertProcessInfo certProcInfo, bool bInfo)
        {
            try
            {
                // The only GetCerfificate overload that passes bInfo through; ViewCertificateInfo
                // uses it with true.
                return (await GetCertificateSelectionResult(cCertificate, certProcInfo, bInfo)).Certificate;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Selects a certificate for a prescription process.
        /// </summary>
        /// <param name="cCertificate">The certificate to check.</param>
        /// <param name="prescriptionProcInfo">The prescription process information.</param>
        /// <returns>The selected certificate.</returns>
        internal async Task<CertificateSelectionResult> GetCertificateSelectionResult(X509Certificate2 cCertificate, PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                // These result overloads return Cancelled rather than null on an exception, so
                // callers always get a result object.
                CertProcessInfo certProcInfo = prescriptionProcInfo;

                return await GetCertificateSelectionResult(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return CertificateSelectionResult.Cancelled();
            }
        }

        /// <summary>
        /// Retrieves the certificate based on the provided certificate and e-prescription process information.
        /// If the certificate is not found, it launches the CertificateSelect dialog to allow the user to select a certificate.
        /// </summary>
        /// <param name="cCertificate">The certificate.</param>
        /// <param name="epoukazProcInfo">The e-prescription process information.</param>
        /// <returns>The retrieved or selected certificate.</returns>
        internal async Task<CertificateSelectionResult> GetCertificateSelectionResult(X509Certificate2 cCertificate, EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                CertProcessInfo certProcInfo = epoukazProcInfo;

                return await GetCertificateSelectionResult(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return CertificateSelectionResult.Cancelled();
            }
        }

        /// <summary>
        /// Retrieves a certificate for signing or encryption purposes.
        /// </summary>
        /// <param name="cCertificate">The certificate to use.</param>
        /// <param name="certProcInfo">The certificate process information.</param>
        /// <returns>The retrieved certificate.</returns>
        internal async Task<CertificateSelectionResult> GetCertificateSelectionResult(X509Certificate2 cCertificate, CertProcessInfo certProcInfo)
        {
            try
            {
                // Equivalent to passing bInfo false explicitly.
                return await GetCertificateSelectionResult(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return CertificateSelectionResult.Cancelled();
            }
        }

        /// <summary>
        /// Retrieves a certificate based on the provided parameters.
        /// </summary>
        /// <param name="cCertificate">The existing certificate.</param>
        /// <param name="certProcInfo">The certificate process information.</param>
        /// <param name="bInfo">Determines if only certificate information is needed.</param>
        /// <returns>The selection result; cancelled if no certificate is found.</returns>
        internal async Task<CertificateSelectionResult> GetCertificateSelectionResult(X509Certificate2 cCertificate, CertProcessInfo certProcInfo, bool bInfo)
        {
            // Timing is on only when a form exists and its local PerfLogTiming is true; otherwise
            // no stopwatch is created.
            bool perfLogEnabled = _mainForm?.RuntimeSettings.GetLocal().PerfLogTiming == true;
            Stopwatch certStopwatch = perfLogEnabled ? Stopwatch.StartNew() : null;
            if (perfLogEnabled)
            {
                logger.Debug("Cert load timing: start");
                Console.WriteLine("Cert load timing: start");
            }

            // Most returns in the try block go through Complete. The outer catch returns Cancelled
            // directly, so on an exception no audit snapshot, preference write or end-timing log
            // happens.
            CertificateSelectionResult Complete(CertificateSelectionResult selection)
            {
                if (selection.Certificate is not null)
                {
                    ReportAuditSnapshotCertificate(selection.Certificate);
                }

                // Info lookups never change the remember preference. PersistSelectionPreference
                // also ignores every outcome other than Selected.
                if (!bInfo)
                {
                    PersistSelectionPreference(selection);
                }

                if (perfLogEnabled && certStopwatch is not null)
                {
                    certStopwatch.Stop();
                    logger.Debug("Cert load timing: end {ElapsedMs} ms", certStopwatch.ElapsedMilliseconds);
                    Console.WriteLine($"Cert load timing: end {certStopwatch.ElapsedMilliseconds} ms");
                }
                return selection;
            }

            try
            {
                // Unit-test mode: use pre-loaded cert from file/base64, skip store access and picker
                var unitTestCert = QuataVik.Helpers.CertUnitTestHelper.GetUnitTestCert();
                // A unit-test certificate bypasses the store, keychain and picker but still goes
                // through Complete.
                if (unitTestCert is not null)
                {
                    return Complete(CertificateSelectionResult.Selected(unitTestCert));
                }

                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // The login keychain is unlocked before any store is opened on macOS.
                    Infrastructure.MacOS.MacKeychain.EnsureLoginKeychainUnlocked();
                }

                StoreLocation cLocation = StoreLocation.CurrentUser;
                X509Store? cStore = null;

                // SIGN_STORE opens the My store read-only for CURRENT_USER or LOCAL_MACHINE; any
                // other location is cancelled. SIGN_FILE is cancelled at once. Any other Type
                // leaves cStore null and is cancelled by the check below.
                switch (certProcInfo.Type)
                {
                    case "SIGN_STORE":
                        switch (certProcInfo.Location)
                        {
                            case "CURRENT_USER":
                                cLocation = StoreLocation.CurrentUser;
                                break;

                            case "LOCAL_MACHINE":
                                cLocation = StoreLocation.LocalMachine;
                                break;

                            default:
                                logger.Error("Unknown certificate store location. Returning cancelled certificate selection.");
                                return Complete(CertificateSelectionResult.Cancelled());
                        }

                        // open current store
                        cStore = new X509Store(StoreName.My, cLocation);
                        cStore.Open(OpenFlags.ReadOnly);
                        break;

                    case "SIGN_FILE":
                        logger.Error("SignTypeFile is not implemented. Returning cancelled certificate selection.");
                        return Complete(CertificateSelectionResult.Cancelled());
                }

                if (cStore is null)
                {
                    logger.Error("Certificate store is not initialized.");
                    return Complete(CertificateSelectionResult.Cancelled());
                }

                // Snapshot of the store's certificates, used for thumbprint matching and for
                // filling the picker.
                X509Certificate2Collection cCollection = cStore.Certificates;
                cCollection = cStore.Certificates;

                if (perfLogEnabled && certStopwatch is not null)
                {
                    int certCount = cCollection.Count;
                    logger.Debug("Cert load: store count={Count} elapsedMs={ElapsedMs}", certCount, certStopwatch.ElapsedMilliseconds);
                    Console.WriteLine($"Cert load: store count={certCount} elapsedMs={certStopwatch.ElapsedMilliseconds}");
                }

                if (cStore is null || cCollection.Count <= 0)
                {
                    logger.Error("No certificates found in the store.");
                    return Complete(CertificateSelectionResult.Cancelled());
                }

                // In info mode the preference is not read at all, because the && short-circuits.
                // When the preference is true, both the saved-thumbprint and single-certificate
                // shortcuts are skipped and the picker always opens.
                bool shouldAlwaysPrompt = !bInfo && ShouldAlwaysPromptForCertificateSelection();

                if (!shouldAlwaysPrompt && !string.IsNullOrEmpty(certProcInfo.ThumbPrint))
                {
                    foreach (X509Certificate2 lcCertificate in cCollection)
                    {
                        // Thumbprints compare ordinally and ignore case, so a saved "ab12…"
                        // matches a store value "AB12…"; the first match ends the loop.
                        if (string.Compare(lcCertificate.Thumbprint, certProcInfo.ThumbPrint, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            RSA? rsaKey = lcCertificate.GetRSAPrivateKey();

                            // Expiry is taken from LoadedCertificate. Info mode returns
                            // PreferredExpired without any UI; otherwise the user may pick another
                            // certificate, and only a real new selection replaces the saved
                            // thumbprint.
                            if (new LoadedCertificate(lcCertificate).Expired)
                            {
                                logger.Warn("Preferred certificate is expired. thumbprint={Thumbprint}", lcCertificate.Thumbprint);
                                if (bInfo)
                                {
                                    return Complete(CertificateSelectionResult.PreferredExpired());
                                }

                                var expiredRecoveryResult = await HandlePreferredCertificateFailureAsync(
                                    cStore,
                                    cCollection,
                                    certProcInfo,
                                    CertificateSelectionOutcome.PreferredExpired);
                                if (expiredRecoveryResult.Outcome == CertificateSelectionOutcome.Selected && expiredRecoveryResult.Certificate is not null)
                                {
                                    certProcInfo.ThumbPrint = expiredRecoveryResult.Certificate.Thumbprint;
                                }

                                return Complete(expiredRecoveryResult);
                            }

                            // Stores the thumbprint in the store's own casing, so a lowercase
                            // saved value becomes the store's form.
                            certProcInfo.ThumbPrint = lcCertificate.Thumbprint;
                            return Complete(CertificateSelectionResult.Selected(lcCertificate));
                        }
                    }

                    // Reached only when no store certificate matched the saved thumbprint.
                    // Recovery works like the expired case but reports PreferredNotFound.
                    logger.Warn("Preferred certificate was not found on this machine. thumbprint={Thumbprint}", certProcInfo.ThumbPrint);
                    if (bInfo)
                    {
                        return Complete(CertificateSelectionResult.PreferredNotFound());
                    }

                    var notFoundRecoveryResult = await HandlePreferredCertificateFailureAsync(
                        cStore,
                        cCollection,
                        certProcInfo,
                        CertificateSelectionOutcome.PreferredNotFound);
                    if (notFoundRecoveryResult.Outcome == CertificateSelectionOutcome.Selected && notFoundRecoveryResult.Certificate is not null)
                    {
                        certProcInfo.ThumbPrint = notFoundRecoveryResult.Certificate.Thumbprint;
                    }

                    return Complete(notFoundRecoveryResult);
                }
                else if (!shouldAlwaysPrompt && cStore.Certificates.Count == 1)
                {
                    // select single certificate
                    X509Certificate2 lcCertificate = cStore.Certificates[0];

                    // A store with exactly one certificate supplies it without a prompt, and its
                    // thumbprint is saved for later calls; this branch does not check expiry.
                    certProcInfo.ThumbPrint = lcCertificate.Thumbprint;
                    return Complete(CertificateSelectionResult.Selected(lcCertificate));
                }
                else
                {
                    // Info mode with no saved thumbprint and several certificates, or with
                    // always-prompt active, cannot ask the user, so it cancels.
                    if (bInfo)
                    {
                        // info requested but no matching certificate found or store has more certificates and we are in info mode
                        logger.Error("Certificate info requested, but no matching certificate found.");
                        return Complete(CertificateSelectionResult.Cancelled());
                    }

                    // Stays Cancelled on platforms other than macOS and Windows.
                    var selection = CertificateSelectionResult.Cancelled();

                    // The remember checkbox starts checked unless always-prompt is on. For
                    // example, a persisted always-prompt of true shows the picker with the box
                    // unchecked.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        selection = await SelectCertificateMultiPlatform(cStore, cCollection, certProcInfo, !shouldAlwaysPrompt);
                    }
                    else
                    {
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                        {
                            if (SelectCertificateWindows(cStore, ref cCollection))
                            {
                                selection = CertificateSelectionResult.Selected(cCollection[0]);
                            }
                        }
                    }

                    // Only a real selection updates the saved thumbprint; a cancelled result
                    // leaves the old value in place.
                    if (selection.Outcome == CertificateSelectionOutcome.Selected && selection.Certificate is not null)
                    {
                        certProcInfo.ThumbPrint = selection.Certificate.Thumbprint;
                    }
                    else
                    {
                        logger.Error("No certificate selected or found. Returning null.");
                    }

                    return Complete(selection);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return CertificateSelectionResult.Cancelled();
            }
        }

        /// <summary>
        /// Audit snapshot failures are logged at debug level and swallowed, so they cannot change
        /// the selection result.
        /// </summary>
        private void ReportAuditSnapshotCertificate(X509Certificate2 certificate)
        {
            try
            {
                _mainForm?.SetAuditSnapshotCertificate(certificate);
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Failed to capture certificate audit snapshot state.");
            }
        }

        /// <summary>
        /// Selects a certificate for multiple platforms.
        /// </summary>
        /// <param name="cStore">The X509Store containing the certificate.</param>
        /// <param name="cCollection">The X509Certificate2Collection containing the certificate.</param>
        /// <returns>The certificate selection result.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when the main form or the certificate list control is not available.</exception>
        private async Task<CertificateSelectionResult> SelectCertificateMultiPlatform(
            X509Store cStore,
            X509Certificate2Collection cCollection,
            CertProcessInfo _,
            bool rememberSelectionDefault)
        {
            // The method fills the view model's certificate list on the UI thread and hooks
            // double-tap, Enter and window-closing handlers. It then waits on a
            // TaskCompletionSource, restores the UI, and looks the chosen thumbprint up again in
            // the store. rememberSelection keeps its default unless the view model is still
            // present after the wait.
            var rememberSelection = rememberSelectionDefault;
            // Sorting by Usable descending puts usable certificates first, and LINQ ordering is
            // stable. For example, store order [expired A, valid B, expired C] becomes [B, A, C].
            var sortedCertificates = cCollection.Cast<X509Certificate2>()
                                                .Select(c => new LoadedCertificate(c))
                                                .OrderByDescending(c => c.Usable)
                                                .ToList();

            LoadedCertificate? selectedCert;
            // In automation mode the first usable certificate is returned with RememberSelection
            // true, so Complete persists always-prompt as false. If none is usable, the result is
            // Cancelled and no UI appears.
            if (ShouldAutoSelectCertificateForAutomation())
            {
                selectedCert = sortedCertificates.FirstOrDefault(c => c.Usable);
                if (selectedCert?.Certificate is null)
                {
                    logger.Warn("Automation certificate selection enabled, but no usable certificate was found.");
                    return CertificateSelectionResult.Cancelled();
                }

                logger.Info("Automation selected certificate thumbprint={Thumbprint}", selectedCert.Certificate.Thumbprint);
                return CertificateSelectionResult.Selected(selectedCert.Certificate, true);
            }

            // On macOS, ensure the app activates so the panel gets a chance to start hidden-launch behavior
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // The activation is posted without waiting and runs on every non-Windows platform
                // that reaches this method.
                Avalonia.Threading.Dispatcher.UIThread.Post(
                    () => { MonoMac.AppKit.NSRunningApplication.CurrentApplication.Activate(MonoMac.AppKit.NSApplicationActivationOptions.ActivateIgnoringOtherWindows); });
            }

            // Resets the picker state: the log is hidden, the old items and selection are cleared,
            // and the checkbox is set to the default before the sorted items are added.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (_mainForm?.DataContext is MainViewModel mvm)
                {
                    mvm.Log.IsVisible = false;
                    mvm.CertificateSelect.Items.Clear();
                    mvm.CertificateSelect.SelectedItem = null;
                    mvm.CertificateSelect.RememberSelection = rememberSelectionDefault;

                    foreach (var cert in sortedCertificates)
                    {
                        mvm.CertificateSelect.Items.Add(cert);
                    }

                    // More than nine certificates adds one trailing entry built from null; for
                    // example, 10 certificates give 11 list items.
                    if (mvm.CertificateSelect.Items.Count > 9)
                    {
                        mvm.CertificateSelect.Items.Add(new LoadedCertificate(null));
                    }

                    // A blank resource string falls back to a built-in English prompt; the same
                    // pattern is used for the loading message after the wait.
                    mvm.TopMessage = string.IsNullOrWhiteSpace(QuataVik.Properties.Resources.SELECT_CERTIFICATE_MESSAGE) ? "Please, select a certificate" : QuataVik.Properties.Resources.SELECT_CERTIFICATE_MESSAGE;

                    // Certificate selection requires interaction — ensure the panel is visible
                    // even during background/automated requests (e.g. cyclic URL handler).
                    _mainForm.SetForceUiVisibleForManual(true);
                    _mainForm?.UiVisibilityService?.ForceShow(_mainForm, "cert-select");
                }
            });

            // RunContinuationsAsynchronously keeps the code after the await from running inline
            // inside the UI event handler that completes the task.
            var tcs = new TaskCompletionSource<LoadedCertificate?>(TaskCreationOptions.RunContinuationsAsynchronously);

            IDisposable? sub = null;

            // Any exception thrown here escapes this method; in the three-argument selection
            // method it reaches the outer catch and becomes Cancelled.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (_mainForm is null)
                    throw new InvalidOperationException("MainForm is not initialized.");

                // Find the actual ListBox instance inside the window's visual tree
                var listBox = _mainForm
                                .FindDescendantOfType<Avalonia.Controls.Primitives.SelectingItemsControl>();

                if (listBox is null)
                    throw new InvalidOperationException("Could not find the certificate list control in the window visual tree.");

                // Only a selected, usable LoadedCertificate completes the wait; an empty or
                // unusable selection leaves it open. TrySetResult makes any event after completion
                // a no-op.
                void Resolve()
                {
                    if (listBox.SelectedItem is not LoadedCertificate c)
                        return;

                    if (!c.Usable)
                        return;

                    tcs.TrySetResult(c);
                }

                // Direct handlers for this ListBox instance
                EventHandler<Avalonia.Interactivity.RoutedEventArgs>? doubleTappedHandler = (sender, e) =>
                {
                    Resolve();
                };

                EventHandler<Avalonia.Input.KeyEventArgs>? keyDownHandler = (sender, e) =>
                {
                    // Only Return confirms, and the key is marked handled so other handlers do not
                    // act on it.
                    if (e.Key == Avalonia.Input.Key.Return)
                    {
                        Resolve();
                        e.Handled = true;
                    }
                };

                // Closing the window ends the wait with no choice, which the caller reads as Cancelled.
                EventHandler<WindowClosingEventArgs>? closingHandler = (sender, e) => tcs.TrySetResult(null);

                listBox.DoubleTapped += doubleTappedHandler;
                listBox.KeyDown += keyDownHandler;
                _mainForm.Closing += closingHandler;

                // Holds the unsubscriptions so the handlers can be detached on the UI thread once
                // the wait ends; a later selection then attaches fresh handlers rather than adding
                // to old ones.
                sub = Disposable.Create(() =>
                {
                    listBox.DoubleTapped -= doubleTappedHandler;
                    listBox.KeyDown -= keyDownHandler;
                    _mainForm.Closing -= closingHandler;
                });
            });

            // This waits until a usable certificate is picked from the list or the window is
            // closed.
            selectedCert = await tcs.Task;

            // After the wait, the checkbox value is read, the log and hidden activation are
            // restored and the loading message is set. If the form or view model is gone, only the
            // handlers are detached and the default remember value is kept.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (_mainForm is null)
                {
                    sub?.Dispose();
                    return;
                }

                if (_mainForm.DataContext is not MainViewModel mvm)
                {
                    sub?.Dispose();
                    return;
                }

                rememberSelection = mvm.CertificateSelect.RememberSelection;

                mvm.Log.IsVisible = true;
                _mainForm.SetForceUiVisibleForManual(false);
                _mainForm.EnforceHiddenActivationIfNeeded();
                mvm.TopMessage = string.IsNullOrWhiteSpace(QuataVik.Properties.Resources.LOADING_MESSAGE) ? "Torterex companion app is loading..." : QuataVik.Properties.Resources.LOADING_MESSAGE;

                // ensure the subscription is disposed
                sub?.Dispose();
            });

            // A closed window gives a null result, so the thumbprint is null and the call returns
            // Cancelled.
            var thumbprint = selectedCert?.Certificate?.Thumbprint;

            if (string.IsNullOrWhiteSpace(thumbprint))
            {
                return CertificateSelectionResult.Cancelled();
            }

            // Looks the certificate up again in the store with validOnly false, so expired
            // certificates are still found, and returns the store's first match.
            X509Certificate2Collection foundCertificates = cStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

            if (foundCertificates.Count <= 0)
            {
                return CertificateSelectionResult.Cancelled();
            }

            return CertificateSelectionResult.Selected(foundCertificates[0], rememberSelection);
        }


        /// <summary>
        /// If the user declines, the original failure outcome is returned unchanged. If they
        /// accept, the picker opens with the remember checkbox checked by default.
        /// </summary>
        private async Task<CertificateSelectionResult> HandlePreferredCertificateFailureAsync(
            X509Store cStore,
            X509Certificate2Collection cCollection,
            CertProcessInfo certProcInfo,
            CertificateSelectionOutcome failureOutcome)
        {
            var shouldSelectAnother = await PromptReselectCertificateAfterPreferredFailureAsync(failureOutcome);
            if (!shouldSelectAnother)
            {
                return failureOutcome == CertificateSelectionOutcome.PreferredExpired
                    ? CertificateSelectionResult.PreferredExpired()
                    : CertificateSelectionResult.PreferredNotFound();
            }

            return await SelectCertificateMultiPlatform(cStore, cCollection, certProcInfo, rememberSelectionDefault: true);
        }

        private async Task<bool> PromptReselectCertificateAfterPreferredFailureAsync(CertificateSelectionOutcome failureOutcome)
        {
            // Without a Window to own the dialog, no prompt appears and the answer counts as "do
            // not select another".
            if (_mainForm is not Window mainWindow)
            {
                return false;
            }

            string message = failureOutcome == CertificateSelectionOutcome.PreferredExpired
                ? GetResourceString("CERTIFICATE_PREFERRED_EXPIRED_MESSAGE", "Saved certificate has expired. Select another certificate for this action.")
                : GetResourceString("CERTIFICATE_PREFERRED_NOT_FOUND_MESSAGE", "Saved certificate was not found on this computer. Select another certificate for this action.");
            string confirmText = GetResourceString("CERTIFICATE_SELECT_ANOTHER_BUTTON", "Select another certificate");

            try
            {
                // The dialog's answer is passed out through this source; every path inside sets
                // it, with false on any dialog error.
                var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    // The UI is forced visible for the dialog and released in finally, so hidden
                    // activation is restored even if the dialog fails.
                    _mainForm?.SetForceUiVisibleForManual(true);
                    _mainForm?.UiVisibilityService?.ForceShow(_mainForm, "cert-preferred-failure-dialog");

                    try
                    {
                        var dialog = new QuataVik.Views.ElevationRequestWindow(message, confirmText);
                        var result = await dialog.ShowDialog<bool>(mainWindow);
                        completion.TrySetResult(result);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Failed to show preferred certificate failure dialog.");
                        completion.TrySetResult(false);
                    }
                    finally
                    {
                        _mainForm?.SetForceUiVisibleForManual(false);
                        _mainForm?.EnforceHiddenActivationIfNeeded();
                    }
                });

                return await completion.Task;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to show preferred certificate failure dialog.");
                return false;
            }
        }

        /// <summary>
        /// Looks the key up for the current UI culture; a missing, empty or whitespace value
        /// returns the fallback text.
        /// </summary>
        private static string GetResourceString(string key, string fallback)
        {
            var value = QuataVik.Properties.Resources.ResourceManager
                .GetString(key, System.Globalization.CultureInfo.CurrentUICulture);
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        private bool ShouldAutoSelectCertificateForAutomation()
        {
            try
            {
                // A missing form or any config read error counts as automation being off.
                return _mainForm?.RuntimeConfig.Get<bool>("Local:Automation:AutoSelectCertificate") == true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Config key plus registry path and value name under which the always-prompt preference is
        /// stored.
        /// </summary>
        private const string AlwaysPromptCertificateSelectionConfigKey = "Local:Signing:AlwaysPromptCertificateSelection";
        private const string AlwaysPromptCertificateSelectionRegistryPath = "Software\\Torterex\\Propojka";
        private const string AlwaysPromptCertificateSelectionRegistryValueName = "AlwaysPromptCertificateSelection";

        /// <summary>
        /// The runtime config value wins. Failing that, a registry value is copied into config so
        /// later calls find it there; otherwise the answer is false. For example, registry "True"
        /// with config unset sets config to true and returns true.
        /// </summary>
        private bool ShouldAlwaysPromptForCertificateSelection()
        {
            try
            {
                var runtimePreference = ReadRuntimeAlwaysPromptPreference();
                if (runtimePreference.HasValue)
                {
                    return runtimePreference.Value;
                }

                var persistedPreference = ReadPersistedAlwaysPromptPreference();
                if (persistedPreference.HasValue)
                {
                    _mainForm?.RuntimeConfig.Set(AlwaysPromptCertificateSelectionConfigKey, persistedPreference.Value);
                    return persistedPreference.Value;
                }

                return false;
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Failed to read persisted certificate prompt preference.");
                return false;
            }
        }

        /// <summary>
        /// Writes the inverse of RememberSelection to both config and registry as "True" or
        /// "False". For example, a checked remember box stores always-prompt False. Failures are
        /// logged at debug level only.
        /// </summary>
        private void PersistSelectionPreference(CertificateSelectionResult selection)
        {
            if (selection.Outcome != CertificateSelectionOutcome.Selected)
            {
                return;
            }

            try
            {
                bool alwaysPromptValue = !selection.RememberSelection;
                _mainForm?.RuntimeConfig.Set(AlwaysPromptCertificateSelectionConfigKey, alwaysPromptValue);
                Infrastructure.Windows.RegistryHelper.Set(
                    AlwaysPromptCertificateSelectionRegistryPath,
                    AlwaysPromptCertificateSelectionRegistryValueName,
                    alwaysPromptValue ? bool.TrueString : bool.FalseString);
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Failed to persist certificate remember-selection preference.");
            }
        }

        private bool? ReadRuntimeAlwaysPromptPreference()
        {
            try
            {
                // Any read error returns null, which the caller treats as "not set".
                return ParseBooleanPreference(_mainForm?.RuntimeConfig.Get<object>(AlwaysPromptCertificateSelectionConfigKey));
            }
            catch
            {
                return null;
            }
        }

        private static bool? ReadPersistedAlwaysPromptPreference()
        {
            try
            {
                // Registry read errors also return null, so the preference falls back to false.
                return ParseBooleanPreference(Infrastructure.Windows.RegistryHelper.Get(AlwaysPromptCertificateSelectionRegistryPath, AlwaysPromptCertificateSelectionRegistryValueName));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Accepts a bool, or a string that bool.TryParse understands (case-insensitive,
        /// surrounding spaces allowed), such as "True" or " false ". Null and any other value or
        /// type give null.
        /// </summary>
        private static bool? ParseBooleanPreference(object? value)
        {
            switch (value)
            {
                case bool boolValue:
                    return boolValue;
                case string stringValue when bool.TryParse(stringValue, out var parsedValue):
                    return parsedValue;
                default:
                    return null;
            }
        }


        /// <summary>
        /// Selects a certificate in Windows using the Certificate Selection dialog.
        /// </summary>
        /// <param name="cStore">The X509Store containing the certificates.</param>
        /// <param name="cCollection">The collection of X509Certificate2 objects.</param>
        /// <returns>True if a certificate is selected, false otherwise.</returns>
        private bool SelectCertificateWindows(X509Store cStore, ref X509Certificate2Collection cCollection)
        {
            // Returns false when not on Windows, when there is no form, or when ExFunc is needed
            // but missing. On success, cCollection is replaced through ref with the store's
            // certificates whose thumbprint matches the one picked in the CryptUI dialog.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                logger.Warn("SelectCertificateWindows called on non-Windows platform.");
                return false;
            }

            if (_mainForm is null)
            {
                logger.Error("MainForm is not initialized for certificate selection dialog.");
                return false;
            }

            var exFunc = _mainForm.ExFunc;
            if (!_mainForm.UseLocalResources && exFunc is null)
            {
                logger.Error("ExFunc is not initialized for certificate selection dialog.");
                return false;
            }

            // Start the Cert Dialog
            string strTitle = _mainForm.UseLocalResources
                ? QuataVik.Properties.Resources.LOG_ARG_DATA
                : exFunc!.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "CERTIFICATE_DLG_TITLE", _mainForm.CurrentLanguage);
            string strDisplayString = _mainForm.UseLocalResources
                ? QuataVik.Properties.Resources.LOG_ARG_DATA
                : exFunc!.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "CERTIFICATE_DLG_MSG", _mainForm.CurrentLanguage);

            Vanara.PInvoke.Crypt32.SafePCCERT_CONTEXT selectedCertPtr = Vanara.PInvoke.CryptUI.CryptUIDlgSelectCertificateFromStore(cStore.StoreHandle,
                Vanara.PInvoke.HWND.NULL,
                strTitle,
                strDisplayString,
                0,
                0,
                IntPtr.Zero);

            uint pSize = 0;

            // First call with a null buffer only reports the hash size in pSize; a failure or zero
            // size stops here.
            if (!Vanara.PInvoke.Crypt32.CertGetCertificateContextProperty(selectedCertPtr, Vanara.PInvoke.Crypt32.CertPropId.CERT_HASH_PROP_ID, IntPtr.Zero, ref pSize) || pSize == 0)
            {
                logger.Error("Failed to get thumbprint size.");
                return false;
            }

            // The unmanaged buffer is freed on both the failure and the success path.
            IntPtr thumbptr = Marshal.AllocHGlobal((int)pSize);

            if (!Vanara.PInvoke.Crypt32.CertGetCertificateContextProperty(selectedCertPtr, Vanara.PInvoke.Crypt32.CertPropId.CERT_HASH_PROP_ID, thumbptr, ref pSize))
            {
                logger.Error("Failed to get thumbprint.");
                Marshal.FreeHGlobal(thumbptr);
                return false;
            }

            byte[] thumbBytes = new byte[pSize];
            Marshal.Copy(thumbptr, thumbBytes, 0, (int)pSize);
            Marshal.FreeHGlobal(thumbptr);

            // HEX string encoding
            var thumbprint = Convert.ToHexString(thumbBytes);

            cCollection = cStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

            logger.Info("Thumbprint: " + thumbprint);

            return true;
        }



        /// <summary>
        /// Shared static logger for every instance of this class.
        /// </summary>
        private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Takes the first non-empty value of FriendlyName, SimpleName, then DnsName. When all are
        /// empty it returns false and cName holds the last empty value; an exception also returns
        /// false.
        /// </summary>
        internal bool GetCertificateName(ref X509Certificate2 cCertificate, ref string cName)
        {
            try
            {
                cName = cCertificate.FriendlyName;
                if (!String.IsNullOrEmpty(cName))
                    return true;

                cName = cCertificate.GetNameInfo(X509NameType.SimpleName, false);
                if (!String.IsNullOrEmpty(cName))
                    return true;

                cName = cCertificate.GetNameInfo(X509NameType.DnsName, false);
                if (!String.IsNullOrEmpty(cName))
                    return true;

                logger.Warn("Certificate name not found in FriendlyName/SimpleName/DnsName.");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return false;
        }

        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref SignProcessInfo signProcInfo, ref string expireDate)
        {
            try
            {
                // These overloads convert their process info to CertProcessInfo and use the common
                // expiry check; any conversion error returns false.
                CertProcessInfo certProcInfo = signProcInfo;

                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref PrescriptionProcessInfo prescriptionProcInfo, ref string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = prescriptionProcInfo;

                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref EpoukazProcessInfo epoukazProcInfo, ref string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = epoukazProcInfo;

                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the selection task without awaiting it, so this try only covers the conversion
        /// and the call itself. Errors inside the selection are handled by the bInfo overload,
        /// which yields null.
        /// </summary>
        internal Task<X509Certificate2?> GetCerfificate(ref X509Certificate2 cCertificate, ref CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            try
            {
                CertProcessInfo certProcInfo = csszepodaniProcInfo;

                return GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return Task.FromResult<X509Certificate2?>(null);
            }
        }

        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref CSSZePodaniProcessInfo csszepodaniProcInfo, string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = csszepodaniProcInfo;

                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref CertProcessInfo certProcInfo, ref string expireDate)
        {
            try
            {
                // Remaining days are floored against local time. For example, 14.9 days gives 14
                // and returns false; 15.2 gives 15 and returns true; an already expired
                // certificate is negative and returns false.
                if (Math.Floor((cCertificate.NotAfter - DateTime.Now).TotalDays) <= 14)
                {
                    // The date is formatted as day.month.year only on the warning path; otherwise
                    // expireDate is left unchanged.
                    expireDate = cCertificate.NotAfter.ToString("dd.MM.yyyy");
                    logger.Warn("Certificate will expire soon: " + expireDate);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // An exception here counts as "not expiring soon" and returns true.
                return true;
            }
        }

    }

}
