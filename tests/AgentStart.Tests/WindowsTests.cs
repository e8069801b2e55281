using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces.Enums.Components;
using TA.Ui.Interfaces.Models;
using TA.Ui.Support;
using TA.Ui.Window.TextMessage.Model;

namespace AgentStart.Tests;

/// <summary>
/// The windows the agent opens, shown headless and driven through their view models.
/// </summary>
public class WindowsTests
{
    [AvaloniaFact]
    public async Task Notification_success_button_runs_its_action_and_closes_the_toast()
    {
        int clicked = 0;
        var viewModel = new TA.Ui.Window.Notifications.ViewModel.Notification(new NotificationInfo
        {
            Text = new NotificationText { StartText = "Обновление", BoldText = "готово", AfterBoldText = "" },
            StatusIcon = StatusIcon.Success,
            ButtonSettings = new NotificationButtonSettings { SuccessButtonText = "Открыть", OnSuccessButtonClickCommand = () => clicked++ }
        });
        var window = new TA.Ui.Window.Notifications.View.Notification(false) { DataContext = viewModel };
        window.AddCloseEvent();
        window.Show();

        Assert.Equal("/Assets/icons/BaseMessageWindow/Success.svg", viewModel.StatusIconPath);
        await viewModel.SuccessButtonClick.Execute();

        Assert.Equal(1, clicked);
        Assert.False(window.IsVisible);
    }

    /// <summary>The updater's and auto-sign's notifications come without button settings.</summary>
    [AvaloniaFact]
    public void Notification_without_button_settings_shows_without_a_button()
    {
        var viewModel = new TA.Ui.Window.Notifications.ViewModel.Notification(new NotificationInfo
        {
            Text = new NotificationText { StartText = "Не удалось обновить агент: ", BoldText = "ошибка сети" },
            StatusIcon = StatusIcon.Error
        });
        var window = new TA.Ui.Window.Notifications.View.Notification(false) { DataContext = viewModel };
        window.Show();

        Assert.True(window.IsVisible);
        Assert.False(viewModel.SuccessButtonVisible);
        Assert.Equal("/Assets/icons/BaseMessageWindow/CrossError.svg", viewModel.StatusIconPath);
    }

    [AvaloniaFact]
    public void Pin_prompt_closes_only_with_a_password_and_cancel_returns_an_empty_one()
    {
        var viewModel = new TA.Ui.Window.Token.ViewModel.PasswordInput { MaxPasswordLength = 8 };
        var window = new TA.Ui.Window.Token.View.PasswordInput { DataContext = viewModel };
        window.AddCloseEvent();
        window.Show();

        viewModel.OkButtonClickCommand();
        Assert.True(window.IsVisible);

        viewModel.ResultPassword = "12345678";
        viewModel.OkButtonClickCommand();
        Assert.True(viewModel.UserSuccessButtonPress);
        Assert.False(window.IsVisible);

        var cancelled = new TA.Ui.Window.Token.ViewModel.PasswordInput { ResultPassword = "1234" };
        cancelled.CancelButtonClickCommand();
        Assert.Equal(string.Empty, cancelled.ResultPassword);
        Assert.False(cancelled.UserSuccessButtonPress);
    }

    [AvaloniaFact]
    public async Task Container_name_prompt_saves_the_typed_name()
    {
        var viewModel = new TA.Ui.Window.ContainerName.ViewModel.InputContainerName { ResultName = "old" };
        var window = new TA.Ui.Window.ContainerName.View.InputContainerName { DataContext = viewModel };
        window.AddCloseEvent();
        window.Show();

        viewModel.ResultName = "new-container";
        await viewModel.PrimaryButtonCommand.Execute();

        Assert.True(viewModel.UserSuccessButtonPress);
        Assert.Equal("new-container", viewModel.ResultName);
        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public async Task Text_message_returns_the_pressed_button()
    {
        var viewModel = new TA.Ui.Window.TextMessage.ViewModel.TextMessage(BaseMessageOverlayIcon.Question, TextMessageButtons.ContinueCancel, "Продолжить?", "Текст");
        var window = new TA.Ui.Window.TextMessage.View.TextMessage { DataContext = viewModel };
        window.AddCloseEvent();
        window.Show();

        Assert.False(viewModel.CloseButtonVisible);
        await viewModel.SecondaryButtonCommand.Execute();

        Assert.Equal(TextMessageResult.Cancel, viewModel.Result);
        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public async Task Master_agent_unavailable_window_closes_on_ok()
    {
        var viewModel = new TA.Ui.Window.MasterAgentIntegration.ViewModel.UnavailableError();
        var window = new TA.Ui.Window.MasterAgentIntegration.View.UnavailableError { DataContext = viewModel };
        window.AddCloseEvent();
        window.Show();

        Assert.Equal("/Assets/icons/BaseMessageWindow/CrossError.svg", viewModel.OverlayIconPath);
        Assert.NotNull(window.Icon);
        await viewModel.PrimaryButtonCommand.Execute();

        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public void Licence_will_expire_soon_counts_the_days_and_refuses_a_past_date()
    {
        var viewModel = new TA.Ui.Window.CryptoPro.ViewModel.LicenseWillExpireSoon(DateTime.Now.AddDays(4).AddHours(1));
        var window = new TA.Ui.Window.Common.View.Instruction { DataContext = viewModel };
        window.Show();

        Assert.StartsWith("Лицензия истечёт через 5 дней.", viewModel.SupportText);
        Assert.Contains("через несколько часов", new TA.Ui.Window.CryptoPro.ViewModel.LicenseWillExpireSoon(DateTime.Now.AddHours(3)).SupportText);
        Assert.Throws<ArgumentException>(() => new TA.Ui.Window.CryptoPro.ViewModel.LicenseWillExpireSoon(DateTime.Now.AddDays(-1)));
    }

    [AvaloniaFact]
    public void Developer_preview_lists_each_window_with_each_of_its_view_models()
    {
        var provider = new ServiceCollection().AddLogging().BuildServiceProvider();
        var viewModel = new TA.Ui.Window.TestWindows.ViewModel.WindowsTest(provider);
        var window = new TA.Ui.Window.TestWindows.View.WindowsTest { DataContext = viewModel };
        window.Show();

        var names = viewModel.WindowTypes.Select(t => t.DisplayName).ToList();
        Assert.Contains("TA.Ui.Window.Common.View.Instruction (LicenseExpired)", names);
        Assert.Contains("TA.Ui.Window.Common.View.Instruction (TokenLocked)", names);
        Assert.Contains("TA.Ui.Window.Token.View.PasswordInput", names);
    }
}
