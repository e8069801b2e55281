/*
 * Shared base for view models: stores the navigation key and navigation managers, and adds helpers
 * on top of ObservableValidator. The helpers validate a single property, run an action while
 * turning any exception into an error dialog, ask a yes/no question, and send background errors to
 * a notification service. Error dialogs are posted to the UI thread and shown modally over the
 * main window when it is visible, otherwise as a standalone window.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using obveLin.Services;
using obveLin.Util;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Dto;
using System.ComponentModel.DataAnnotations;
using obveLin.ViewModels.Misc;
using obveLin.Views;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using Avalonia.Threading;
using obveLin.Models;
using MsBox.Avalonia.Models;
using obveLin.Navigation;
using Microsoft.Extensions.Logging;

namespace obveLin.ViewModels;

public abstract class ViewModelBase : ObservableValidator
{
    public ValidationContext? ValidationContext;
    public string NavKey { get; }

    public ViewModelBase(string navKey, INavigationManagerContainer? navigationManagerContainer)
    {
        NavigationManagerContainer = navigationManagerContainer;
        NavKey = navKey;
    }

    public INavigationManagerContainer NavigationManagerContainer { get; }


    /// <summary>
    /// Checks if a property is valid by checking against its validation attributes.
    /// </summary>
    protected bool IsValid(ValidationContext? validationContext, string nameOfProperty, object? value)
    {
        // Returns false when there is no context. The shared context is pointed at the named
        // property before validating, so each call retargets it.
        if (validationContext == null)
            return false;
        try
        {
            validationContext.MemberName = nameOfProperty;
            validationContext.DisplayName = nameOfProperty;
            return Validator.TryValidateProperty(value, validationContext, null);
        }
        catch (Exception e)
        {
            // Exceptions, such as the ArgumentException that EnvVarOption.IsKeyValid throws for a
            // foreign instance, are logged and count as invalid.
            Logger.Log($"{e}", LogLevel.Error, "GUI");
            return false;
        }
    }

    /// <summary>
    /// Shows the error dialog for an exception that was already caught and always returns false.
    /// </summary>
    protected static bool DisplayErrorIfFail(Exception exception, string title, RecoveryOption? recovery = null)
    {
        handleError(exception, title, recovery);
        return false;
    }
    protected static bool DisplayErrorIfFail(Action action, string title, RecoveryOption? recovery = null)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception e)
        {

            handleError(e, title, recovery);
            return false;
        }

    }
    protected static bool DisplayErrorIfFail(Func<Task> action, string title, RecoveryOption? recovery = null)
    {
        try
        {
            // Blocks the calling thread until the task finishes. GetResult rethrows the original
            // exception rather than an AggregateException, so the dialog shows the real error.
            action().GetAwaiter().GetResult();
            return true;
        }
        catch (Exception e)
        {

            handleError(e, title, recovery);
            return false;
        }

    }
    protected static async Task<bool> DisplayErrorIfFailAsync(Func<Task> action, string title, RecoveryOption? recovery = null)
    {
        try
        {
            await action();

            return true;

        }
        catch (Exception e)
        {

            handleError(e, title, recovery);
            return false;
        }

    }
    /// <summary>
    /// Shows a two-button message box and returns true only when the returned label equals
    /// confirmLabel. The cancel button is listed first and marked IsCancel.
    /// </summary>
    protected static async Task<bool> ConfirmAsync(string title, string message,
        string confirmLabel = "Yes", string cancelLabel = "No")
    {
        IMsBox<string> box = MessageBoxManager.GetMessageBoxCustom(new MessageBoxCustomParams
        {
            ButtonDefinitions = [
                    new ButtonDefinition{Name = cancelLabel, IsCancel = true},
                    new ButtonDefinition{Name=confirmLabel},
            ],
            ContentTitle = title,
            ContentMessage = message,
            MaxWidth = 600,
        });
        string res;
        // Modal over the main window when one exists, otherwise shown as a standalone message box.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopLifetime
            && desktopLifetime.MainWindow is not null)
        {
            res = await box.ShowWindowDialogAsync(desktopLifetime.MainWindow);

        }
        else
        {
            res = await box.ShowAsync();

        }

        return res == confirmLabel;
    }

    private static void handleError(Exception e, string title, RecoveryOption? recovery)
    {
        // Posting makes this callable from any thread, and the DisplayErrorIfFail methods return
        // before the dialog appears.
        Dispatcher.UIThread.Post(() =>
        {
            CustomErrorDialog dialog = new(title, e, recovery);
            IClassicDesktopStyleApplicationLifetime? lifetime = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime);
            if (lifetime is not null
                && lifetime.MainWindow is not null
                && lifetime.MainWindow.IsVisible
                )
            {
                dialog.ShowDialog(lifetime.MainWindow).FireAndForget();

            }
            else
            {
                dialog.Show();

            }


        });

    }

    protected static void ReportBackgroundError(
        INotificationService notifications,
        Exception e,
        string title,
        string? tag = null,
        string? subject = null)
    {
        // Sends the error to the notification service instead of a dialog, using
        // NotificationCollapseMode.Combine.
        notifications.ReportError(title, e, tag, subject, NotificationCollapseMode.Combine);
    }
}
