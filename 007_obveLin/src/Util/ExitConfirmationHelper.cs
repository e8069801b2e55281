using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using obveLin.Services;
using obveLin.Views;

namespace obveLin.Util;

public static class ExitConfirmationHelper
{
    /// <summary>
    /// Returns true immediately when confirmation is disabled or no mount is enabled or in
    /// progress. A "don't ask again" choice is saved only when the user confirmed, so cancelling
    /// never turns the prompt off.
    /// </summary>
    public static async Task<bool> ConfirmExitAsync(MountConfigService mountConfigService, Window? owner = null)
    {
        if (!mountConfigService.MountsConfig.ConfirmExit)
            return true;

        if (!mountConfigService.MountsConfig.Mounts.Any(m => m.Enabled || m.InProgress))
            return true;

        var dialog = new ExitConfirmationDialog();

        if (owner is { IsVisible: true })
        {
            // Visible window — show dialog as modal on it (covers close-button and Cmd+Q)
            await dialog.ShowDialog(owner);
        }
        else
        {
            // Tray or hidden window path — dialog-first, no window pop-in
            // Use CenterScreen so it opens center-screen, not over the hidden owner
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.Topmost = true;

            if (owner is not null)
            {
                // Make owner visible so the dialog has something to attach to,
                // then closing the dialog will close everything together
                owner.Show();
                owner.Activate();
                await dialog.ShowDialog(owner);
            }
            else
            {
                // No owner — completely standalone
                var tcs = new TaskCompletionSource();
                // SetResult throws if called twice, which relies on Closed firing only once per
                // dialog.
                dialog.Closed += (_, _) => tcs.SetResult();
                dialog.Show();
                await tcs.Task;
            }
        }

        if (dialog.Confirmed && dialog.DontAskAgain)
        {
            mountConfigService.MountsConfig.ConfirmExit = false;
            mountConfigService.SaveConfiguration();
        }

        return dialog.Confirmed;
    }
}
