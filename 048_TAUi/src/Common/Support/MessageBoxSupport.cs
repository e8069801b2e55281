using System.Threading.Tasks;
using TA.Ui.Support;
using TA.Ui.Window.TextMessage.Model;

namespace TA.Ui.Common.Support;

/// <summary>
/// Simple message boxes over the agent's text message window.
/// </summary>
public static class MessageBoxSupport
{
    /// <summary>
    /// Shows the message with one Close button and completes when the window is closed.
    /// </summary>
    public static async Task ShowOkInformationMessage(string title, string message)
    {
        var viewModel = new Window.TextMessage.ViewModel.TextMessage(BaseMessageOverlayIcon.ExclamationTriangleWarn, TextMessageButtons.Close, title, message);
        var window = new Window.TextMessage.View.TextMessage { DataContext = viewModel };
        window.AddCloseEvent();
        await window.ShowDialog();
    }
}
