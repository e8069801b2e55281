using Avalonia.VisualTree;
using Flurl.Util;
using NLog;
using NLog.Targets;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Vanara.PInvoke;
using QuataVik;
using QuataVik.Models;
using QuataVik.ViewModels;
using QuataVik.Helpers;

namespace QuataVik.OldExtLogic
{
    /// <summary>
    /// Provides functionality for certificate management.
    /// Handles certificate selection from stores, expiration checking, and collection management.
    /// </summary>
    internal class CertFunc
    {
        private readonly MainForm _mainForm;

        /// <summary>
        /// Initializes certificate functionality with main form reference.
        /// </summary>
        /// <param name="mForm">Reference to the main form instance.</param>
        internal CertFunc(MainForm mForm)
        {
            // Only the field assignment is guarded, so the instance is still created if logging
            // fails.
            try
            {
                _mainForm = mForm;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
            }
        }

        /// <summary>
        /// View certificate information for signing operations.
        /// </summary>
        /// <param name="certProcInfo">Certificate processing information including storage type and location.</param>
        internal async Task<bool> ViewCertificateInfo(CertProcessInfo certProcInfo)
        {
            try
            {
                X509Certificate2? cCertificate = null;
                string certName = string.Empty;

                // The log entry is opened before the lookup; every later branch closes it with a
                // Success or Error status.
                _mainForm.WriteLogItem(LogFlag.SignInit);

                // bInfo is true, so this lookup never opens the selection UI.
                cCertificate = await GetCerfificate(cCertificate!, certProcInfo!, true);

                if (cCertificate != null)
                {
                    _mainForm.WriteLogItemStatus(LogFlag.Success);

                    // The name lookup is only for the log line; if it fails, the subject is still
                    // written to the log file and the certificate is still shown.
                    if (GetCertificateName(ref cCertificate!, ref certName))
                    {
                        object[] args = { certName };
                        _mainForm.WriteLogItem(LogFlag.SignCertificate, args);
                    }

                    _mainForm.IoFunc.WriteLogFile("Certificate", cCertificate.Subject);
                    _mainForm.WriteLogItem(LogFlag.SignCertificateInfo);
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    {
                        // On macOS a basic X509 trust evaluation runs first, then only the subject
                        // name is shown in a modal alert, not a full certificate viewer.
                        MonoMac.Security.SecPolicy policy = MonoMac.Security.SecPolicy.CreateBasicX509Policy();
                        MonoMac.Security.SecTrust sectrust = new(cCertificate, policy);
                        sectrust.Evaluate();

                        MonoMac.AppKit.NSAlert alert = new()
                        {
                            MessageText = "Certificate Information",
                            InformativeText = cCertificate.SubjectName.Name,
                            AlertStyle = MonoMac.AppKit.NSAlertStyle.Informational
                        };

                        alert.RunModal();
                    } 
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        CryptUI.CRYPTUI_VIEWCERTIFICATE_STRUCT viewInfo = default;
                        bool targetUsed = false;

                        viewInfo.hwndParent = IntPtr.Zero;
                        // dwSize must hold the managed size of the structure, because the native
                        // call uses it to recognise the structure layout.
                        viewInfo.dwSize = (uint)Marshal.SizeOf<CryptUI.CRYPTUI_VIEWCERTIFICATE_STRUCT>();
                        // The viewer dialog is opened with exporting turned off.
                        viewInfo.dwFlags = CryptUI.CryptUIViewCertificateFlags.CRYPTUI_DISABLE_EXPORT;
                        // The handle belongs to cCertificate, so the certificate must not be
                        // disposed while the dialog is open.
                        viewInfo.pCertContext = cCertificate.Handle;

                        CryptUI.CryptUIDlgViewCertificate(ref viewInfo, ref targetUsed);
                    }
                    return true;
                }
                else
                {
                    // "0" is written to the log file in place of a subject when no certificate was
                    // found.
                    _mainForm.IoFunc.WriteLogFile("Certificate", "0");
                    _mainForm.WriteLogItemStatus(LogFlag.Error);
                    logger.Error("Certificate not found for viewing.");
                    logger.Error("ViewCertificateInfo returning false.");
                }
                return false;
            }
            catch (Exception ex)
            {
                // Only an exception sets ReturnValue here; a certificate that is simply not found
                // returns false and leaves ReturnValue unchanged.
                _mainForm.ReturnValue = ReturnValueFlag.ErrorDataProcess;
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets certificate for sign processing.
        /// </summary>
        internal async Task<X509Certificate2?> GetCerfificate(X509Certificate2 cCertificate, SignProcessInfo signProcInfo)
        {
            try
            {
                // Each process-specific info converts to CertProcessInfo and is looked up with
                // bInfo false, so the selection UI may appear.
                CertProcessInfo certProcInfo = signProcInfo;
                return await GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return null;
            }
        }


        /// <summary>
        /// Gets certificate for prescription processing.
        /// </summary>
        internal async Task<X509Certificate2?> GetCerfificate(X509Certificate2 cCertificate, PrescriptionProcessInfo prescriptionProcInfo)
        {
            try
            {
                CertProcessInfo certProcInfo = prescriptionProcInfo;
                return await GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets certificate for epoukaz processing.
        /// </summary>
        internal async Task<X509Certificate2?> GetCerfificate(X509Certificate2 cCertificate, EpoukazProcessInfo epoukazProcInfo)
        {
            try
            {
                CertProcessInfo certProcInfo = epoukazProcInfo;
                return await GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets or selects an X509 certificate based on the provided certificate processing information.
        /// </summary>
        /// <param name="certProcInfo">Certificate processing information containing store location and thumbprint details.</param>
        /// <returns>X509Certificate2 object if certificate is found or selected; otherwise null.</returns>
        internal async Task<X509Certificate2?> GetCerfificate(X509Certificate2 cCertificate, CertProcessInfo certProcInfo)
        {
            try
            {
                return await GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets or selects an X509 certificate based on the provided certificate processing information.
        /// </summary>
        /// <param name="cCertificate">The X509Certificate2 object to be used or updated.</param>
        /// <param name="certProcInfo">Certificate processing information containing store or file details.</param>
        /// <param name="bInfo">Indicates if the function is called for certificate info display.</param>
        /// <returns>
        /// An <see cref="X509Certificate2"/> object if certificate is found or selected; otherwise null.
        /// </returns>
        internal async Task<X509Certificate2?> GetCerfificate(X509Certificate2? cCertificate, CertProcessInfo certProcInfo, bool bInfo)
        {
            try
            {
                // UnitTest override: skip certificate UI and use provided cert
                var unitTestCert = CertUnitTestHelper.GetUnitTestCert();
                // The unit-test certificate short-circuits everything, including the keychain
                // unlock and any store access.
                if (unitTestCert != null)
                {
                    return unitTestCert;
                }
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // The login keychain is unlocked before the store is opened, so the personal
                    // store on macOS can expose its certificates.
                    MacKeychain.EnsureLoginKeychainUnlocked();
                }

                StoreLocation cCertLocation;
                X509Store? cStore = null;
                X509Certificate2? cCertificateTmp = null;

                switch (certProcInfo.Type)
                {
                    case "SIGN_STORE":
                        switch (certProcInfo.Location)
                        {
                            case "CURRENT_USER":
                                cCertLocation = StoreLocation.CurrentUser;
                                break;

                            case "LOCAL_MACHINE":
                                cCertLocation = StoreLocation.LocalMachine;
                                break;

                            default:
                                logger.Error("Unknown certificate store location. Returning null.");
                                return null;
                        }

                        // Only the personal (My) store at the configured location is searched, and
                        // it is opened read-only.
                        cStore = new X509Store(StoreName.My, cCertLocation);
                        cStore.Open(OpenFlags.ReadOnly);

                        break;

                    case "SIGN_FILE":
                        logger.Error("SignTypeFile is not implemented. Returning null.");
                        return null;
                }

                X509Certificate2Collection cCollection = cStore!.Certificates;
                cCollection = cStore.Certificates;

                if (cStore != null && cCollection.Count > 0)
                {
                    //Pri 1 certifikatu v store nezobrazia nic.
                    if (cStore.Certificates.Count == 1)
                    {
                        cCertificateTmp = cStore.Certificates[0];
                        return cCertificateTmp;
                    }

                    //Certificate check.
                    if (!string.IsNullOrEmpty(certProcInfo.ThumbPrint))
                    {
                        //Iteration.
                        foreach (X509Certificate2 item in cCollection)
                        {
                            // The comparison ignores case, so a configured thumbprint in lowercase
                            // hex still matches the store value.
                            if (string.Compare(item.Thumbprint, certProcInfo.ThumbPrint, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                //Certificate user private key check.
                                item.GetRSAPrivateKey();

                                cCertificateTmp = item;
                                return cCertificateTmp;
                            }
                        }
                    }

                    //If certificate is called only for info, no certificate is selected.
                    if (bInfo)
                    {
                        logger.Fatal("Certificate info requested, but no matching certificate found.");
                        return null;
                    }

                    var certSelected = false;
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        var collection = await SelectCertificateMultiPlatform(cStore, cCollection, certProcInfo);
                        if(collection.Count > 0)
                        {
                            cCollection = collection;
                            certSelected = true;
                        }
                    } else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        if (SelectCertificateWindows(cStore, ref cCollection))
                        {
                            certSelected = true;
                        }
                    }

                    if (certSelected)
                    {
                        // Both selection paths leave the chosen certificate as the first element
                        // of cCollection.
                        cCertificateTmp = cCollection[0];
                    }
                }
                else
                {
                    logger.Fatal("No certificates found in the store.");
                    return null;
                }

                if (cCertificateTmp == null)
                {
                    logger.Error("No certificate selected or found. Returning null.");
                }

                return cCertificateTmp;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return null;
            }
        }

        private async Task<X509Certificate2Collection> SelectCertificateMultiPlatform(X509Store cStore, X509Certificate2Collection cCollection, CertProcessInfo partialCertProcessInfo)
        {
            void DelayedChoice()
            {
                var vm = ((MainViewModel)_mainForm.DataContext!);
                vm.Log.IsVisible = false;
                // Usable certificates are listed first. OrderByDescending is stable, so the store
                // order is kept within the usable and unusable groups.
                var certificates = cCollection
                    .Cast<X509Certificate2>()
                    .Select(c => new LoadedCertificate(c))
                    .OrderByDescending(c => c.Usable)
                    .ToList();
                foreach (var cert in certificates)
                {
                    vm.CertificateSelect.Items.Add(cert);
                }
                // An entry with no certificate is appended only when more than nine items are
                // already in the list.
                if (vm.CertificateSelect.Items.Count > 9)
                {
                    vm.CertificateSelect.Items.Add(new LoadedCertificate(null));
                }
                vm.TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.SELECT_CERTIFICATE_MESSAGE)
                    ? "Please, select a certificate"
                    : Properties.Resources.SELECT_CERTIFICATE_MESSAGE;
                _mainForm.Show();
                _mainForm.Activate();
            }
            if(!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // On non-Windows platforms, we need to activate the app first,
                // because the certificate selection dialog appears as a separate window
                // not necessarily in front of the current one, which might cause display issues.
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    var app = MonoMac.AppKit.NSRunningApplication.CurrentApplication;
                    app.Activate(MonoMac.AppKit.NSApplicationActivationOptions.ActivateIgnoringOtherWindows);
                });
            }
            // Delegate the UI operation to the UI thread.
            // While technically, it is inside async function, it is not guaranteed to run on the UI thread,
            // mainly when parent method is running synchronously.
            // Only UI access (e.g. updating existing UI controls) is performed on the UI thread.
            // Waiting for completion to prevent race condition with main window hiding below.
            // Disposal of methods and handlers is ensured by wrapping them in a disposable.
            // Waiting for tcs to complete ensures that function will finish after user choice.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(DelayedChoice);
            // Continuations run asynchronously, so TrySetResult called from a UI event handler
            // does not resume this method inline inside that handler on the UI thread.
            var tcs = new TaskCompletionSource<LoadedCertificate?>(TaskCreationOptions.RunContinuationsAsynchronously);
            IDisposable? sub = null;
            // The handlers are attached on the UI thread after the list has been filled. The
            // disposable stored in sub is released in the later UI call, once a choice has been
            // made.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                var mainForm = _mainForm ?? throw new InvalidOperationException("MainForm is not initialized.");
                var listBox = mainForm.FindDescendantOfType<Avalonia.Controls.Primitives.SelectingItemsControl>()
                    ?? throw new InvalidOperationException("Could not find the certificate list control in the window visual tree.");

                void TrySelectCurrentItem()
                {
                    // Only a usable LoadedCertificate completes the wait. Double-tapping or
                    // pressing Enter on any other entry does nothing, and the await below keeps
                    // waiting; closing the window is the only cancel path.
                    if (listBox.SelectedItem is not LoadedCertificate loaded)
                        return;

                    if (!loaded.Usable)
                        return;

                    // TrySetResult is used because later double-taps or Enter presses may fire
                    // again before the handlers are removed. Only the first usable choice counts.
                    tcs.TrySetResult(loaded);
                }

                EventHandler<Avalonia.Interactivity.RoutedEventArgs> doubleTappedHandler = (_, _) => TrySelectCurrentItem();
                EventHandler<Avalonia.Input.KeyEventArgs> keyDownHandler = (_, e) =>
                {
                    if (e.Key == Avalonia.Input.Key.Enter)
                    {
                        TrySelectCurrentItem();
                        e.Handled = true;
                    }
                };

                void ClosingHandler(object? sender, System.ComponentModel.CancelEventArgs e)
                {
                    // Closing the window ends the wait with no choice; the window is hidden below.
                    e.Cancel = true;
                    tcs.TrySetResult(null);
                }

                listBox.DoubleTapped += doubleTappedHandler;
                listBox.KeyDown += keyDownHandler;
                mainForm.Closing += ClosingHandler;

                sub = System.Reactive.Disposables.Disposable.Create(() =>
                {
                    listBox.DoubleTapped -= doubleTappedHandler;
                    listBox.KeyDown -= keyDownHandler;
                    mainForm.Closing -= ClosingHandler;
                });
            });
            var userSelectedCert = await tcs.Task;
            // The window is hidden and the log view restored only after the user has chosen. This
            // keeps the selection list visible for as long as the wait lasts.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                _mainForm.Hide();
                ((MainViewModel)_mainForm.DataContext!).Log.IsVisible = true;
                ((MainViewModel)_mainForm.DataContext!).TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.LOADING_MESSAGE)
                    ? "Torterex companion app is loading..."
                    : Properties.Resources.LOADING_MESSAGE;
                sub?.Dispose();
            });
            if (userSelectedCert == null)
            {
                return new X509Certificate2Collection();
            }
            // The result is re-fetched from the store by thumbprint instead of returning the
            // object shown in the list. The caller uses the first element of this collection.
            return cStore.Certificates.Find(X509FindType.FindByThumbprint, userSelectedCert.Certificate.Thumbprint, false);
        }

        private bool SelectCertificateWindows(X509Store cStore, ref X509Certificate2Collection cCollection)
        {
            if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == false)
            {
                logger.Warn("SelectCertificateWindows called on non-Windows platform.");
                return false;
            }

            // With LocalRes set, the dialog title and message both come from the same built-in
            // resource instead of the language file.
            string title = MainForm.param.LocalRes
                ? Properties.Resources.LOG_ARG_DATA
                : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "CERTIFICATE_DLG_TITLE", MainForm.param.AppLng);

            string message = MainForm.param.LocalRes
                ? Properties.Resources.LOG_ARG_DATA
                : _mainForm.ExFunc.GetXmlLocalizedString(_mainForm.GetLanguageFile(), "CERTIFICATE_DLG_MSG", MainForm.param.AppLng);

            var cert = CryptUI.CryptUIDlgSelectCertificateFromStore((Crypt32.HCERTSTORE)cStore.StoreHandle, (HWND)IntPtr.Zero, title, message, 0, 0u, IntPtr.Zero);
            
            // Get the size of the thumbprint property
            uint thumbprintSize = 0;
            // This is the two-call pattern: a first call with a null buffer only reports the
            // required size in thumbprintSize.
            if (!Crypt32.CertGetCertificateContextProperty((Crypt32.PCCERT_CONTEXT)cert, Crypt32.CertPropId.CERT_HASH_PROP_ID, IntPtr.Zero, ref thumbprintSize) || thumbprintSize == 0)
            {
                logger.Error("Failed to get thumbprint size.");
                return false;
            }

            // GetProperty into this IntPtr
            IntPtr pb = Marshal.AllocHGlobal((int)thumbprintSize);
            // thumbprintSize is passed by ref again and may be updated to the actual number of
            // bytes written.
            if (!Crypt32.CertGetCertificateContextProperty((Crypt32.PCCERT_CONTEXT)cert, Crypt32.CertPropId.CERT_HASH_PROP_ID, pb, ref thumbprintSize))
            {
                logger.Error("Failed to get thumbprint.");
                Marshal.FreeHGlobal(pb);
                return false;
            }

            byte[] thumbprintBytes = new byte[thumbprintSize];
            Marshal.Copy(pb, thumbprintBytes, 0, (int)thumbprintSize);

            // Free the allocated memory
            Marshal.FreeHGlobal(pb);

            // Convert thumbprint bytes to readable format (e.g., hex)
            var thumbprint = BitConverter.ToString(thumbprintBytes).Replace("-", string.Empty);

            // cCollection is replaced only when a thumbprint was read; on the earlier false
            // returns the caller's collection is left untouched.
            cCollection = cStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            logger.Info("Thumbprint: " + thumbprint);

            
            return true;
        }
        /// <summary>
        /// Gets the certificate name.
        /// </summary>
        /// <param name="cCertificate"></param>
        /// <returns></returns>
        internal bool GetCertificateName(ref X509Certificate2 cCertificate, ref string cName)
        {
            try
            {
                //Hlavne pre OSX certifikat nebude zobrazene meno a vrati sa null.
                cName = cCertificate!.FriendlyName;
                // The name is tried from FriendlyName, then the simple subject name, then the DNS
                // name; the first non-empty one wins.
                if (!string.IsNullOrEmpty(cName))
                {
                    return true;
                }

                //Ziska sa z SubjectName
                cName = cCertificate.GetNameInfo(X509NameType.SimpleName, false);
                if (!string.IsNullOrEmpty(cName))
                {
                    return true;
                }

                //Ak nebude na Simple alebo FriendlyName je tu moznost ziskat meno cez DNS meno
                cName = cCertificate.GetNameInfo(X509NameType.DnsName, false);
                if (!string.IsNullOrEmpty(cName))
                {
                    return true;
                }

                // On a false return cName holds the last empty result.
                logger.Warn("Certificate name not found in FriendlyName/SimpleName/DnsName.");
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks if certificate is expiring within 14 days for sign processing.
        /// </summary>
        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref SignProcessInfo signProcInfo, ref string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = signProcInfo;
                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks if certificate is near expiration date for prescription processing.
        /// </summary>
        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref PrescriptionProcessInfo prescriptionProcInfo, ref string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = prescriptionProcInfo;
                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks if certificate is near expiration date for epoukaz processing.
        /// </summary>
        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref EpoukazProcessInfo epoukazProcInfo, ref string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = epoukazProcInfo;
                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets certificate for CSSZ prescription processing.
        /// </summary>
        internal Task<X509Certificate2?> GetCerfificate(ref X509Certificate2 cCertificate, ref CSSZePodaniProcessInfo csszepodaniProcInfo)
        {
            // This overload is not async and returns the task directly, so exceptions raised
            // inside that task surface to the awaiting caller and do not reach this catch.
            try
            {
                CertProcessInfo certProcInfo = csszepodaniProcInfo;
                return GetCerfificate(cCertificate, certProcInfo, false);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                // This returns a null Task, not a task that yields null.
                return null!;
            }
        }

        /// <summary>
        /// Checks if certificate expiration date is near for CSSZ prescription processing.
        /// </summary>
        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref CSSZePodaniProcessInfo csszepodaniProcInfo, string expireDate)
        {
            try
            {
                CertProcessInfo certProcInfo = csszepodaniProcInfo;
                return CheckCertificateExpirationDate(ref cCertificate, ref certProcInfo, ref expireDate);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks if certificate is expiring within 14 days.
        /// </summary>
        internal bool CheckCertificateExpirationDate(ref X509Certificate2 cCertificate, ref CertProcessInfo certProcInfo, ref string expireDate)
        {
            try
            {
                // Whole days are counted with Floor, and anything at or under 14 triggers the
                // warning. For example, 14.9 days left gives 14 and a warning, 15.2 days gives 15
                // and no warning, and an already expired certificate gives a negative number and
                // also warns.
                double daysToExpire = Math.Floor((cCertificate.NotAfter - DateTime.Now).TotalDays);
                // A false return means "expiring soon", not "invalid". expireDate is written only
                // on this path, so callers must not read it after a true return.
                if (daysToExpire <= 14)
                {
                    expireDate = cCertificate.NotAfter.ToString("dd.MM.yyyy");
                    logger.Warn("Certificate will expire soon: " + expireDate);
                    return false;
                }

                // Certificate is valid
                return true;
            }
            catch (Exception ex)
            {
                // If the check itself throws, processing continues as though the certificate were
                // not near expiry, and expireDate stays unchanged.
                logger.Fatal(ex);

                // It is not important to stop application because of faulty code in this method.
                // Returns true to continue processing.
                return true;
            }
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
