/*
 * Error window for an unresponsive terminal agent, with an OK button and a link that opens the
 * setup instruction URL.
 */
using ReactiveUI;
using System;
using System.Reactive;
using TA.Constants;
using TA.Ui.Common.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.MasterAgentIntegration.ViewModel;

public class UnavailableError : BaseMessageWindow
{
    public UnavailableError()
    {
        ClickOpenInstructionLink = ReactiveCommand.Create(OpenInstructionLinkCommand);
        PrimaryButtonContent = "Ок";
        // OK goes through the overridden close request below, so that close is logged too.
        PrimaryButtonCommand = ReactiveCommand.Create(OnClosingRequest);
    }

    public ReactiveCommand<Unit, Unit> ClickOpenInstructionLink { get; }

    public override string ContentTitle => "Терминальный Garnetix-Агент\nне отвечает";
    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;

    public void OpenInstructionLinkCommand()
    {
        try
        {
            LoggerHelper.LogInfo("Пытаемся открыть страницу сайта с инструкцией по настройке мастер-агента");
            Helpers.ExplorerOperator.OpenUrl(Links.UserHelps.MasterAgentUnavailableError);
        }
        catch(Exception e)
        {
            LoggerHelper.LogErrorOfWork(e, "Ошибка при открытии страницы сайта с инструкцией по настройке мастер-агента");
        }

        // Closes after the attempt whether or not the page opened.
        OnClosingRequest();
    }

    /// <summary>
    /// Logs each close request made through this view model before passing it on to the base.
    /// </summary>
    protected override void OnClosingRequest()
    {
        LoggerHelper.LogInfo("Закрываем окно ошибки недоступности мастер-агента");
        base.OnClosingRequest();
    }
}
