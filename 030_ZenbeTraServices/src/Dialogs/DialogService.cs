/*
 * Shows message, confirmation, choice and input dialogs over the window at the top of the
 * navigation stack, plus native file and folder pickers and long-running waiting dialogs. Each
 * modal method builds an array of options whose commands write into a captured local, awaits
 * ShowDialog on that owner window, and then returns the local. When the dialog closes, a Closed
 * handler reactivates the owner. The file pickers run on the Avalonia UI thread, and the open-file
 * variants all reuse one static OpenFileDialog. Each Show/Hide pair keeps its open waiting dialog
 * in a field guarded by a static lock: Show opens the dialog without awaiting it, and Hide closes
 * it and clears the field.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Cryptography;
using ZenbeTra.CustomWindow;
using ZenbeTra.Dialogs;
using ZenbeTra.Dialogs.Devices.ConnectionStatus;
using ZenbeTra.Dialogs.Message;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Navigation;
using Localizer = ZenbeTra.Localization.Localizer;

namespace ZenbeTra.Services.Dialogs;
using Device = ZenbeTra.Models.Device;

public class DialogService : IDialogService
{
    /// <summary>
    /// Static, so every DialogService instance uses the same lock when checking or replacing the
    /// waiting-dialog fields.
    /// </summary>
    private static readonly object DialogLock = new();
    /// <summary>
    /// Holds the non-repeating alerts that are open right now, keyed by each alert's Guid. An entry
    /// is added before its dialog opens and removed once the dialog closes.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DialogAlert> _alerts = new();
    /// <summary>
    /// One picker is shared by every OpenFile and OpenFiles call, so each call clears the filters
    /// and sets the properties it needs. Any property a call leaves alone keeps the value from an
    /// earlier call.
    /// </summary>
    private static readonly OpenFileDialog OpenFileDialog = new();

    /// <summary>
    /// Holds the open connecting dialog, or null when none is shown. ShowSending also stores its
    /// dialog here, so at most one connecting or sending dialog is open at a time.
    /// </summary>
    private MessageDialog _dialogConnecting;
    private MessageDialog _dialogAuthenticating;
    private MessageDialog _dialogSynchronizing;
    private MessageDialogLoading _dialogLoading;
    /// <summary>
    /// Set only while a processing dialog is open. HideProcessingProgress closes it and sets it
    /// back to null.
    /// </summary>
    private MessageDialogProcessingProgress _dialogProcessingProgress;

    /// <summary>
    /// Returns false without showing anything when a matching non-repeating alert is already open.
    /// Otherwise it returns true once the user closes the dialog.
    /// </summary>
    public async Task<bool> Alert(WindowLevel level, MessageType type, string title, string message,
        string closeLabel = null, bool isRepeat = true, string messageSecondary = null)
    {
        // The duplicate check compares level, type, title, message and the close label as the
        // caller passed it, before localization. For example, two calls with isRepeat false and
        // identical arguments, made while the first dialog is still open, give false for the
        // second.
        if (!isRepeat &&
            _alerts.Any(x =>
                x.Value.Level == level && x.Value.Type == type && x.Value.Title == title &&
                x.Value.Message == message &&
                x.Value.CloseLabel == closeLabel))
        {
            return false;
        }

        // The record keeps the unlocalized closeLabel, so later duplicate checks compare like with
        // like.
        var dialogAlert = new DialogAlert { Level = level, Type = type, Title = title, Message = message, CloseLabel = closeLabel };

        if (!isRepeat)
        {
            // Repeatable alerts are never tracked, so they can stack up freely.
            _alerts.TryAdd(dialogAlert.Guid, dialogAlert);
        }

        // A caller's label is treated as a localization key. When none is given, the generic close
        // text is used.
        if (closeLabel != null)
        {
            closeLabel = Localizer.Instance[closeLabel];
        }
        else if (closeLabel == null)
        {
            closeLabel = Localizer.Instance["DialogClose"];
        }

        // The owner is read before the dialog opens, so the Closed handler reactivates this same
        // window.
        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new MessageDialog(level, type, title, message, new[]
        {
            new DialogOption
            {
                Caption = closeLabel,
                HotKey = new KeyGesture(Key.Enter)
            }
        }, messageSecondary);
        // On close, focus goes back to the owner window. A failure is logged and then rethrown
        // from the event handler.
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        // Control resumes only after the dialog closes, so the tracking entry stays in place for
        // the dialog's whole lifetime.
        await messageDialog.ShowDialog(owner);

        if (!isRepeat)
        {
            // After removal, the same alert can be shown again by a later call.
            _alerts.Remove(dialogAlert.Guid, out _);
        }

        return true;
    }

    /// <summary>
    /// Same single-button flow as Alert, but without duplicate tracking and with a horizontal
    /// layout. A caller's closeLabel is used as given, without localization.
    /// </summary>
    public async Task AlertDialogHorizontal(WindowLevel level, MessageType type, string title, string message,
        string closeLabel = null)
    {
        if (closeLabel == null)
        {
            closeLabel = Localizer.Instance["DialogClose"];
        }

        var owner = NavigationViewStack.TopWindow;

        var messageDialogHorizontal = new MessageDialogHorizontal(level, type, title, message, new[]
        {
            new DialogOption
            {
                Caption = closeLabel,
                HotKey = new KeyGesture(Key.Enter)
            }
        });
        messageDialogHorizontal.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        await messageDialogHorizontal.ShowDialog(owner);
    }

    /// <summary>
    /// Returns true only when the Yes option's command ran. Escape, the No option, or closing the
    /// window in any other way leaves confirmed false.
    /// </summary>
    public async Task<bool> Confirm(WindowLevel level, MessageType type, string title, string message,
        string yesLabel = null, string noLabel = null, string secondaryMessage = null, bool invertPrimary = false)
    {
        if (yesLabel == null)
        {
            yesLabel = Localizer.Instance["DialogYes"];
        }

        if (noLabel == null)
        {
            noLabel = Localizer.Instance["DialogNo"];
        }

        var confirmed = false;

        // With invertPrimary, No becomes the primary option listed first, but the hotkeys stay
        // put: Enter still triggers Yes and Escape still triggers No.
        DialogOption[] options = null;
        if (invertPrimary)
        {
            options = new[]
            {
                new DialogOption
                {
                    Caption = noLabel,
                    IsPrimary = true,
                    HotKey = new KeyGesture(Key.Escape)
                },
                new DialogOption
                {
                    Caption = yesLabel,
                    IsPrimary = false,
                    Command = e => { confirmed = true; },
                    HotKey = new KeyGesture(Key.Enter)
                }
            };
        }
        else
        {
            options = new[]
            {
                new DialogOption
                {
                    Caption = yesLabel,
                    IsPrimary = true,
                    Command = e => { confirmed = true; },
                    HotKey = new KeyGesture(Key.Enter)
                },
                new DialogOption
                {
                    Caption = noLabel,
                    HotKey = new KeyGesture(Key.Escape)
                }
            };
        }

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new MessageDialog(level, type, title, message, options, secondaryMessage);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        await messageDialog.ShowDialog(owner);
        // This is read after the dialog has closed, so it reflects whichever option's command ran.
        return confirmed;
    }

    /// <summary>
    /// Same Yes/No flow as Confirm with no inverted mode; the dialog also lists the given devices.
    /// </summary>
    public async Task<bool> ConfirmDevices(WindowLevel level, MessageType type, string title, string message,
        IEnumerable<Device> devices,
        string yesLabel = null, string noLabel = null, string secondaryMessage = null)
    {
        if (yesLabel == null)
        {
            yesLabel = Localizer.Instance["DialogYes"];
        }

        if (noLabel == null)
        {
            noLabel = Localizer.Instance["DialogNo"];
        }

        var confirmed = false;

        var options = new[]
        {
            new DialogOption
            {
                Caption = yesLabel,
                IsPrimary = true,
                Command = e => { confirmed = true; },
                HotKey = new KeyGesture(Key.Enter)
            },
            new DialogOption
            {
                Caption = noLabel,
                HotKey = new KeyGesture(Key.Escape)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new DevicesMessageDialog(level, type, title, message, devices, options, secondaryMessage);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        await messageDialog.ShowDialog(owner);
        return confirmed;
    }

    /// <summary>
    /// Same Yes/No flow as ConfirmDevices, but the dialog is built from channels rather than
    /// devices.
    /// </summary>
    public async Task<bool> ConfirmChannels(WindowLevel level, MessageType type, string title, string message,
        IEnumerable<Channel> channels,
        string yesLabel = null, string noLabel = null, string secondaryMessage = null)
    {
        if (yesLabel == null)
        {
            yesLabel = Localizer.Instance["DialogYes"];
        }

        if (noLabel == null)
        {
            noLabel = Localizer.Instance["DialogNo"];
        }

        var confirmed = false;

        var options = new[]
        {
            new DialogOption
            {
                Caption = yesLabel,
                IsPrimary = true,
                Command = e => { confirmed = true; },
                HotKey = new KeyGesture(Key.Enter)
            },
            new DialogOption
            {
                Caption = noLabel,
                HotKey = new KeyGesture(Key.Escape)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new DevicesMessageDialog(level, type, title, message, channels, options, secondaryMessage);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        await messageDialog.ShowDialog(owner);
        return confirmed;
    }

    /// <summary>
    /// Shows the queued strings in a list dialog that has only a close button. Once that dialog
    /// closes, the result is always true.
    /// </summary>
    public async Task<bool> ConfirmList(WindowLevel level, MessageType type, string title, string message,
        Queue<string> queue, string yesLabel = null,
        string noLabel = null, string secondaryMessage = null)
    {
        var owner = NavigationViewStack.TopWindow;

        // The queue is handed straight to the dialog and no options array is passed; the close
        // button is set up through the properties below.
        var messageDialog = new ListDialog(level, type, title, message,
            queue, null);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        messageDialog.ContentCloseButton = Localizer.Instance["DialogClose"];
        messageDialog.ShowCloseButton = true;
        await messageDialog.ShowDialog(owner);
        return true;
    }

    /// <summary>
    /// Shows the devices with a single close-style button. The result is true only if that button's
    /// command ran, and false if the window was closed another way.
    /// </summary>
    public async Task<bool> ConfirmDevicesOK(WindowLevel level, MessageType type, string title, string message,
        IEnumerable<Device> devices, string yesLabel = null, string secondaryMessage = null)
    {
        if (yesLabel == null)
        {
            yesLabel = Localizer.Instance["DialogClose"];
        }

        var confirmed = false;
        var options = new[]
        {
            new DialogOption
            {
                Caption = yesLabel,
                IsPrimary = true,
                Command = e => { confirmed = true; },
                HotKey = new KeyGesture(Key.Enter)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new DevicesMessageDialog(level, type, title, message, devices, options, secondaryMessage);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        await messageDialog.ShowDialog(owner);
        return confirmed;
    }

    /// <summary>
    /// Returns ImportType.None if the dialog closes through its close button without a choice.
    /// Otherwise it returns the value set by the clicked option's command.
    /// </summary>
    public async Task<ImportType> SelectImportType()
    {
        var selected = ImportType.None;
        var options = new[]
        {
            new DialogOption
            {
                // Each caption packs three '|'-separated parts: an asset URI, the marker 'image'
                // and the localized label. IsImage marks the option for image rendering.
                Caption = $"avares://ZenbeTra/Assets/Images/Dialogs/LocalUser.png|image|{Localizer.Instance["ImportDevices.ImportType.LocalUser"]}",
                IsImage = true,
                Command = e => { selected = ImportType.LocalUser; }
            },
            new DialogOption
            {
                Caption = $"avares://ZenbeTra/Assets/Images/Dialogs/File.png|image|{Localizer.Instance["ImportDevices.ImportType.File"]}",
                IsImage = true,
                Command = e => { selected = ImportType.File; }
            },
            new DialogOption
            {
                Caption = $"avares://ZenbeTra/Assets/Images/Dialogs/ISIC.png|image|{Localizer.Instance["ImportDevices.ImportType.ISIC"]}",
                IsImage = true,
                Command = e => { selected = ImportType.ISIC; }
            },
            new DialogOption
            {
                Caption = $"avares://ZenbeTra/Assets/Images/Dialogs/SimNext.png|image|{Localizer.Instance["ImportDevices.ImportType.SimNext"]}",
                IsImage = true,
                Command = e => { selected = ImportType.SimNext; }
            }
        };

        var owner = NavigationViewStack.TopWindow;

        // The fixed width of 560, together with the height of 328 set further down, sizes the
        // window for four image options.
        var messageDialog = new MessageDialog(WindowLevel.AppWindow, MessageType.Import,
            Localizer.Instance["ImportDevices.ImportType.Title"], Localizer.Instance["ImportDevices.ImportType.Message"], options)
        {
            Width = 560,
            MaxWidth = 560
        };
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };

        messageDialog.ShowCloseButton = true;

        messageDialog.Height = 328;
        await messageDialog.ShowDialog(owner);
        // None of these options has a hotkey, so a choice can only come from clicking.
        return selected;
    }

    /// <summary>
    /// The returned byte encodes the choice: 0 for none, 1 for network, 2 for manual and 3 for
    /// import.
    /// </summary>
    public async Task<byte> SelectAddDeviceType()
    {
        // Stays 0 when the dialog is closed with its close button.
        byte selected = 0;
        var options = new[]
        {
            new DialogOption
            {
                // Here the first '|' part is a single glyph character marked 'fontIcon' instead of
                // an image URI; the label follows after the second '|'.
                Caption = $"\\|fontIcon|{Localizer.Instance["Common.Network"]}",
                IsImage = true,
                Command = e => { selected = 1; }
            },
            new DialogOption
            {
                Caption = $"u|fontIcon|{Localizer.Instance["Common.Manual"]}",
                IsImage = true,
                Command = e => { selected = 2; }
            },
            new DialogOption
            {
                Caption = $")|fontIcon|{Localizer.Instance["Common.Import"]}",
                IsImage = true,
                Command = e => { selected = 3; }
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new MessageDialog(WindowLevel.Normal, MessageType.Information,
            Localizer.Instance["CommonDevices"], Localizer.Instance["Common.HowAddDevice"], options)
        {
            Width = 420,
            MaxWidth = 420
        };
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };

        messageDialog.ShowCloseButton = true;

        messageDialog.Height = 328;
        await messageDialog.ShowDialog(owner);
        return selected;
    }

    /// <summary>
    /// Prompts the user for a password.
    /// </summary>
    public async Task<(bool, CryptoString)> PromptPassword(WindowLevel level,
        MessageType type, string title, string message, string watermark = null,
        string confirmLabel = null, string cancelLabel = null, string messageSecondary = null)
    {
        if (watermark == null)
        {
            watermark = Localizer.Instance["Dialog.PromptPassword.Watermark"];
        }

        if (confirmLabel == null)
        {
            confirmLabel = Localizer.Instance["DialogConfirm"];
        }

        if (cancelLabel == null)
        {
            cancelLabel = Localizer.Instance["DialogCancel"];
        }

        // Rejects a null password or one whose ToString is empty. The message is shown when a
        // Validate option is used with such input.
        var validationRule =
            new PromptDialogValidationRule<CryptoString>
            {
                Rule = (txt) => !string.IsNullOrEmpty(txt?.ToString()),
                Message = Localizer.Instance["Dialog.PromptPassword.ErrorEmpty"]
            };


        // Cancelling or closing the window leaves this as (false, null). Only the confirm command,
        // which runs once validation passes, replaces it.
        var result = (false, (CryptoString)null);

        var options = new[]
        {
            new PromptDialogOption<CryptoString>
            {
                Caption = confirmLabel,
                IsPrimary = true,
                Validate = true,
                Command = (e, pwd) => { result = (true, pwd); },
                HotKey = new KeyGesture(Key.Enter)
            },
            new PromptDialogOption<CryptoString>
            {
                Caption = cancelLabel,
                HotKey = new KeyGesture(Key.Escape)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        // The null argument passes no initial value into the password field.
        var messageDialog = new PromptPasswordDialog(level, type, title, message, watermark, null,
            new[] { validationRule },
            options, messageSecondary);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };

        await messageDialog.ShowDialog(owner);

        // The tuple holds a success flag and the entered CryptoString.
        return result;
    }

    /// <summary>
    /// Prompts the user for a text.
    /// </summary>
    public async Task<(bool, string)> PromptText(WindowLevel level, MessageType type, string title, string message,
        string watermark = null, string text = null, string confirmLabel = null, string cancelLabel = null,
        string messageSecondary = null, int maxLength = int.MaxValue, string pattern = null)
    {
        if (confirmLabel == null)
        {
            confirmLabel = Localizer.Instance["DialogConfirm"];
        }

        if (cancelLabel == null)
        {
            cancelLabel = Localizer.Instance["DialogCancel"];
        }

        // Rejects null, empty and whitespace-only text, so confirming requires at least one
        // visible character.
        var validationRule =
            new PromptDialogValidationRule<string>
            {
                Rule = (txt) => !string.IsNullOrWhiteSpace(txt),
                Message = Localizer.Instance["Dialog.PromptText.ErrorEmpty"]
            };


        // Stays (false, null) when the dialog is cancelled or closed.
        var result = (false, (string)null);

        var options = new[]
        {
            new PromptDialogOption<string>
            {
                // The confirmed text is trimmed, so "  abc " comes back as "abc". maxLength and
                // pattern are passed to the dialog, which applies them.
                Caption = confirmLabel,
                IsPrimary = true,
                Validate = true,
                Command = (e, pwd) => { result = (true, pwd?.Trim()); },
                HotKey = new KeyGesture(Key.Enter)
            },
            new PromptDialogOption<string>
            {
                Caption = cancelLabel,
                HotKey = new KeyGesture(Key.Escape)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var messageDialog = new PromptTextDialog(level, type, title, message, watermark, text, new[] { validationRule },
            options, messageSecondary, maxLength, pattern);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };

        await messageDialog.ShowDialog(owner);

        return result;
    }


    public async Task<(bool, TimeSpan)> OpenTimePicker(WindowLevel level, MessageType type, string title,
        string message, TimeSpan selectedTime, TimeSpan minTime,
        string confirmLabel = null, string cancelLabel = null, string messageSecondary = null)
    {
        if (confirmLabel == null)
        {
            confirmLabel = Localizer.Instance["DialogConfirm"];
        }

        if (cancelLabel == null)
        {
            cancelLabel = Localizer.Instance["DialogCancel"];
        }

        // The picked time must be no earlier than minTime. For example, with minTime 08:00,
        // picking 07:30 fails validation and 09:00 passes.
        var validationRule =
            new PromptDialogValidationRule<TimeSpan>
            {
                Rule = (txt) => txt >= minTime,
                Message = Localizer.Instance["Dialog.PromptText.ErrorEmpty"]
            };


        // A cancelled picker returns (false, minTime), not the selectedTime that was passed in.
        var result = (false, minTime);

        var options = new[]
        {
            new PromptDialogOption<TimeSpan>
            {
                Caption = confirmLabel,
                IsPrimary = true,
                Validate = true,
                Command = (e, pwd) => { result = (true, pwd); },
                HotKey = new KeyGesture(Key.Enter)
            },
            new PromptDialogOption<TimeSpan>
            {
                Caption = cancelLabel,
                HotKey = new KeyGesture(Key.Escape)
            }
        };

        var owner = NavigationViewStack.TopWindow;

        var dialog = new ZenbeTra.Dialogs.Prompt.TimePickerDialog(level, type, title, message, new[] { validationRule },
            options, messageSecondary, selectedTime, minTime);
        dialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };

        await dialog.ShowDialog(owner);

        return result;
    }

    public async Task<string> OpenFile(List<string> extension = null, string extensionName = null,
        string directory = null)
    {
        // The picker work is marshalled to the Avalonia UI thread. The inner task is awaited
        // there, and its path is returned.
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            try
            {
                // Clearing the shared picker stops filters from an earlier call carrying over.
                OpenFileDialog.Filters.Clear();

                if (extension != null && extension.Any())
                {
                    OpenFileDialog.Filters.Add(new FileDialogFilter { Name = extensionName, Extensions = extension });
                }

                // When no directory is given, the picker starts in the user's Pictures folder.
                OpenFileDialog.Directory = directory ??
                                           Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                var result = await OpenFileDialog.ShowAsync(NavigationViewStack.TopWindow);

                // AllowMultiple is not set here, so it keeps whatever OpenFiles last assigned to
                // the shared picker. Only the first selected path is returned either way. Any
                // exception is logged and turned into null.
                return result?.FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error when trying to open a Open File Dialog.");
                return null;
            }
        });
    }

    public async Task<string[]> OpenFiles(List<string> extension = null, string extensionName = null,
        string directory = null, bool allowMultiple = false)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // If showing the picker throws, the exception is logged and this empty array is
            // returned.
            string[] paths = Array.Empty<string>();

            try
            {
                // Same shared-picker preparation as the single-file OpenFile, plus AllowMultiple
                // set from the argument.
                OpenFileDialog.Filters.Clear();

                if (extension != null && extension.Any())
                {
                    OpenFileDialog.Filters.Add(new FileDialogFilter { Name = extensionName, Extensions = extension });
                }

                OpenFileDialog.AllowMultiple = allowMultiple;

                OpenFileDialog.Directory = directory ??
                                           Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                paths = await OpenFileDialog.ShowAsync(NavigationViewStack.TopWindow);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error when trying to open a Open File Dialog.");
            }

            return paths;
        });
    }

    public async Task<string> OpenFile(IEnumerable<(string extension, string label)> extensions)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            try
            {
                // The starting directory is not set in this overload, so it stays as an earlier
                // call left it on the shared picker.
                OpenFileDialog.Filters.Clear();

                // The first filter combines every extension. For example,
                // [("png","Images"),("csv","Tables")] yields the filters All supported {png,csv},
                // then Images {png}, then Tables {csv}.
                OpenFileDialog.Filters.Add(new FileDialogFilter
                {
                    Name = Localizer.Instance["Common.AllSuportedFiles"], Extensions = extensions.Select(i => i.extension).ToList()
                });

                // Each pair gets its own filter, in input order, after the combined one. The
                // sequence is enumerated twice, once here and once above.
                foreach (var item in extensions)
                {
                    OpenFileDialog.Filters.Add(new FileDialogFilter
                    {
                        Name = item.label,
                        Extensions =
                        {
                            item.extension
                        }
                    });
                }

                var result = await OpenFileDialog.ShowAsync(NavigationViewStack.TopWindow);

                return result?.FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error when trying to open a Open File Dialog.");
                return null;
            }
        });
    }

    public async Task<string> SaveFile(string defaultPath, string defaultName, string fileType)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            try
            {
                // A fresh dialog on each call means no settings carry over between saves.
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Directory = defaultPath;
                saveFileDialog.DefaultExtension = fileType;
                saveFileDialog.InitialFileName = defaultName;
                // fileType serves as the default extension, the filter name and the filter's only
                // extension. A failure is logged and returned as null.
                saveFileDialog.Filters.Add(new FileDialogFilter { Name = fileType, Extensions = { fileType } });

                return await saveFileDialog.ShowAsync(NavigationViewStack.TopWindow);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error when trying to open a Save File Dialog.");
                return null;
            }
        });
    }

    public async Task<string> OpenFolder(string directory)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            try
            {
                // A new folder dialog is made on each call and starts at the given directory. The
                // chosen path is returned, or null if an exception is logged.
                var folderDialog = new OpenFolderDialog();
                folderDialog.Directory = directory;

                return await folderDialog.ShowAsync(NavigationViewStack.TopWindow);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error when trying to open a Open Folder Dialog.");
                return null;
            }
        });
    }

    /// <summary>
    /// Fire-and-forget: the dialog is opened but not awaited, so the caller continues while it
    /// stays up until HideConnecting or HideSending runs.
    /// </summary>
    public async void ShowConnecting(WindowLevel windowLevel = WindowLevel.Normal)
    {
        try
        {
            // Exceptions from creating or opening the dialog reach the catch below. An exception
            // escaping an async void method could not be observed by any caller.
            await ParallelHelper.InvokeAsync(() =>
            {
                // The check and the assignment happen under one lock, so repeated calls open at
                // most one connecting dialog.
                lock (DialogLock)
                {
                    if (_dialogConnecting == null)
                    {
                        _dialogConnecting = new MessageDialog(windowLevel, MessageType.Waiting,
                            Localizer.Instance["ConnectingTitle"], Localizer.Instance["ConnectingMessage"])
                        { Width = 320 };
                        // ShowDialog's task is deliberately not awaited, so the lock is released
                        // while the dialog stays open.
                        _dialogConnecting.ShowDialog(NavigationViewStack.TopWindow);
                    }
                }
            });
        }
        catch (Exception e)
        {
            Log.Error(e, "Error showing dialog.");
        }
    }

    public void HideConnecting()
    {
        // The lock covers only posting the action. The null check, Close and reset run inside the
        // posted action, whenever ParallelHelper executes it.
        lock (DialogLock)
        {
            ParallelHelper.Post(() =>
            {
                if (_dialogConnecting != null)
                {
                    _dialogConnecting.Close();
                    _dialogConnecting = null;
                }
            });
        }
    }

    /// <summary>
    /// Uses its own field, separate from the connecting dialog, so it can be shown alongside one.
    /// It is closed by HideSendingMessage.
    /// </summary>
    public async void ShowSendingMessage()
    {
        await ParallelHelper.InvokeAsync(() =>
        {
            lock (DialogLock)
            {
                if (_dialogLoading == null)
                {
                    _dialogLoading = new MessageDialogLoading(WindowLevel.AppWindow, MessageType.FeedBack,
                        Localizer.Instance["FeedBack.TitleMain"],
                        Localizer.Instance["FeedBack.DialogTextSending"]) { Width = 320 };
                    _dialogLoading.ShowDialog(NavigationViewStack.TopWindow);
                }
            }
        });
    }

    public void HideSendingMessage()
    {
        lock (DialogLock)
        {
            ParallelHelper.Post(() =>
            {
                if (_dialogLoading != null)
                {
                    _dialogLoading.Close();
                    _dialogLoading = null;
                }
            });
        }
    }

    /// <summary>
    /// Shares the connecting dialog field. If a connecting dialog is already open, this does
    /// nothing, and either HideConnecting or HideSending closes whichever one is showing.
    /// </summary>
    public async void ShowSending()
    {
        try
        {
            await ParallelHelper
                .InvokeAsync(() =>
                {
                    lock (DialogLock)
                    {
                        if (_dialogConnecting == null)
                        {
                            // Shows the same title and text as ShowSendingMessage, but as a plain
                            // waiting MessageDialog instead of a loading dialog.
                            _dialogConnecting = new MessageDialog(WindowLevel.AppWindow, MessageType.Waiting,
                                Localizer.Instance["FeedBack.TitleMain"],
                                Localizer.Instance["FeedBack.DialogTextSending"])
                            {
                                Width = 320
                            };
                            _dialogConnecting.ShowDialog(NavigationViewStack.TopWindow);
                        }
                    }
                });
        }
        catch (Exception e)
        {
            Log.Error(e, "Error showing dialog.");
        }
    }

    public void HideSending()
    {
        lock (DialogLock)
        {
            ParallelHelper.Post(() =>
            {
                if (_dialogConnecting != null)
                {
                    _dialogConnecting.Close();
                    _dialogConnecting = null;
                }
            });
        }
    }

    /// <summary>
    /// Opens a spinner with an empty title and the authentication text. A second call does nothing
    /// while the first dialog is still held in the field.
    /// </summary>
    public async void ShowAuthenticating()
    {
        try
        {
            await ParallelHelper.InvokeAsync(() =>
            {
                lock (DialogLock)
                {
                    if (_dialogAuthenticating == null)
                    {
                        _dialogAuthenticating = new MessageDialog(WindowLevel.AppWindow, MessageType.WaitingSpinner,
                            string.Empty, Localizer.Instance["Login.WaitingForAuth"]) { Width = 320 };
                        _dialogAuthenticating.ShowDialog(NavigationViewStack.TopWindow);
                    }
                }
            });
        }
        catch (Exception e)
        {
            Log.Error(e, "Error showing dialog.");
        }
    }

    public void HideAuthenticating()
    {
        lock (DialogLock)
        {
            ParallelHelper.Post(() =>
            {
                if (_dialogAuthenticating != null)
                {
                    _dialogAuthenticating.Close();
                    _dialogAuthenticating = null;
                }
            });
        }
    }

    /// <summary>
    /// Same guarded create-once pattern as the other waiting dialogs, using the synchronizing field
    /// and message type.
    /// </summary>
    public async void ShowSynchronizing()
    {
        try
        {
            await ParallelHelper
                .InvokeAsync(() =>
                {
                    lock (DialogLock)
                    {
                        if (_dialogSynchronizing == null)
                        {
                            _dialogSynchronizing = new MessageDialog(WindowLevel.AppWindow, MessageType.Synchronizing,
                                string.Empty, Localizer.Instance["Login.WaitingForSynch"])
                            {
                                Width = 320
                            };
                            _dialogSynchronizing.ShowDialog(NavigationViewStack.TopWindow);
                        }
                    }
                });
        }
        catch (Exception e)
        {
            Log.Error(e, "Error showing dialog.");
        }
    }

    public void HideSynchronizing()
    {
        lock (DialogLock)
        {
            ParallelHelper.Post(() =>
            {
                if (_dialogSynchronizing != null)
                {
                    _dialogSynchronizing.Close();
                    _dialogSynchronizing = null;
                }
            });
        }
    }

    /// <summary>
    /// Lists every route by which the device is connected. The result is false only when device is
    /// null; otherwise it is true after the dialog closes.
    /// </summary>
    public async Task<bool> ConnectionStatusDevice(WindowLevel level, MessageType type, string title, string message,
        Device device,
        string yesLabel = null, string noLabel = null)
    {
        if (device == null)
        {
            return false;
        }

        var owner = NavigationViewStack.TopWindow;

        var queue = new Queue<string>();
        // Each route found adds one line, this bullet plus a localized name, checked in the order
        // address, alternative address, domain, cloud. For example, address and cloud give two
        // lines.
        char s = '•';
        var connected = false;
        if (device.IsConnectedByAddress)
        {
            connected = true;
            queue.Enqueue($"{s} {Localizer.Instance["Common.Adress"]}");
        }

        if (device.IsConnectedByAlternativeAddress)
        {
            connected = true;
            queue.Enqueue($"{s} {Localizer.Instance["Common.AlternativeAddress"]}");
        }

        if (device.IsConnectedByDomain)
        {
            connected = true;
            queue.Enqueue($"{s} {Localizer.Instance["Common.Domain"]}");
        }

        if (device.IsConnectedByCloud)
        {
            connected = true;
            queue.Enqueue($"{s} {Localizer.Instance["Common.Cloud"]}");
        }

        // If no route matched, the dialog switches to the error type and a fixed error message,
        // and the empty list is still passed in.
        var messageDialog = new ListDialog(level, connected ? type : MessageType.Error, title,
            connected ? message : Localizer.Instance["Test.Error.Message"],
            queue, null);
        messageDialog.Closed += (sender, args) =>
        {
            try
            {
                owner.Activate();
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error closing dialog.");
                throw;
            }
        };
        messageDialog.ContentCloseButton = Localizer.Instance["DialogClose"];
        messageDialog.ShowCloseButton = true;
        await messageDialog.ShowDialog(owner);
        return true;
    }

    /// <summary>
    /// A positive delay holds back the dialog, so short operations that call HideProcessingProgress
    /// before the delay ends never show it.
    /// </summary>
    public async void ShowProcessingProgress(WindowLevel windowLevel, string title, string message, string secondaryMessage, int millisecondsDelay = 0,
        TypesProgress typesProgress = TypesProgress.Indeterminate, IObservable<double> onProgress = null)
    {
        // A fresh token source is created before the delay, so a Hide that arrives during the wait
        // can cancel this call.
        _processingProgressCTS = new CancellationTokenSource();
        if (millisecondsDelay > 0)
        {
            await Task.Delay(millisecondsDelay);
        }
        lock (DialogLock)
        {
            if (_dialogProcessingProgress == null)
            {
                // Example: with a 500 ms delay and Hide called at 200 ms, the token is already
                // cancelled when this check runs at 500 ms, so nothing opens.
                if (!_processingProgressCTS.Token.IsCancellationRequested)
                {
                    // Speed, Length and the optional progress stream are passed straight to the
                    // dialog. TypesProgress chooses between indeterminate and reported progress.
                    _dialogProcessingProgress = new MessageDialogProcessingProgress(windowLevel, MessageType.ProcessingProgress, title,
                                         message, secondaryMessage, typesProgress, onProgress) { Width = 320, Speed = 250, Length = 14 };
                    _dialogProcessingProgress.ShowDialog(NavigationViewStack.TopWindow);
                }
            }
        }
    }


    /// <summary>
    /// Written by each ShowProcessingProgress call and cancelled by HideProcessingProgress; the
    /// token is checked only after the optional delay.
    /// </summary>
    private CancellationTokenSource _processingProgressCTS;
    public void HideProcessingProgress()
    {
        lock (DialogLock)
        {
            // Cancelling first stops a show that is still waiting out its delay, and closing the
            // field covers a dialog that is already open. Both steps run under the same lock as
            // the show-side check.
            if (_processingProgressCTS != null && !_processingProgressCTS.IsCancellationRequested)
                _processingProgressCTS.Cancel();

            if (_dialogProcessingProgress != null)
            {
                _dialogProcessingProgress.Close();
                _dialogProcessingProgress = null;
            }
        }
    }
}
