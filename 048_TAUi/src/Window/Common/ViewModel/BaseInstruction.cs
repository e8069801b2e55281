/*
 * Base view model for instruction windows whose subclasses supply the link text and URL and may
 * hide the link; the primary button closes the window, and the link command tries to open the URL.
 */
using Helpers;
using ReactiveUI;
using System;
using System.Reactive;
using TA.Ui.Common.Support;
using TA.Ui.Window.Base.Model;

namespace TA.Ui.Window.Common.ViewModel;

public abstract class BaseInstruction : Base.ViewModel.BaseMessageWindow
{
    public BaseInstruction() 
    {
        PrimaryButtonContent = "Закрыть окно";
        PrimaryButtonCommand = ReactiveCommand.Create(OnClosingRequest);
        OpenLinkClick = ReactiveCommand.Create(OpenLinkClickCommand);
    }
    public abstract string LinkText { get; }
    public virtual bool LinkIsVisible => true;
    public abstract string InstructionUrl { get; }
    public ReactiveCommand<Unit, Unit> OpenLinkClick { get; }
    private void OpenLinkClickCommand()
    {
        try
        {
            ExplorerOperator.OpenUrl(InstructionUrl);
        }
        catch (Exception e)
        {
            LoggerHelper.LogErrorOfWork(e, "Ошибка при попытке открыть страницу с инструкцией: " + InstructionUrl);
        }
        // Runs after the try/catch, so the window closes even when opening the URL threw.
        OnClosingRequest();
    }
}
