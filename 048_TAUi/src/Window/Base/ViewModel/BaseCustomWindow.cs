/*
 * Base view model for custom windows, whose close command invokes OnClosingRequest.
 */
using System.Reactive;
using ReactiveUI;
using TA.Ui.Platform.Base;

namespace TA.Ui.Window.Base.ViewModel;

public abstract class BaseCustomWindow : BaseViewModel
{
    protected BaseCustomWindow()
    {
        CloseWindowCommand = ReactiveCommand.Create(OnClosingRequest);
    }

    public virtual ReactiveCommand<Unit, Unit> CloseWindowCommand { get; protected set; }
}
