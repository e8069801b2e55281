/*
 * Base view model for message windows: subclasses supply the title and overlay icon and may set
 * button text and commands, and the visibility flags follow from which of these are non-null.
 */
using System.Reactive;
using ReactiveUI;
using TA.Ui.Platform.Base;
using TA.Ui.Window.Base.Model;

namespace TA.Ui.Window.Base.ViewModel;

public abstract class BaseMessageWindow : BaseViewModel
{
    protected BaseMessageWindow()
    {
        // Only the close command is created here, so the primary and secondary commands stay null,
        // and their buttons hidden, unless a subclass sets them or their content.
        CloseWindowCommand = ReactiveCommand.Create(OnClosingRequest);
    }

    public abstract string ContentTitle { get; }

    public virtual string? PrimaryButtonContent { get; protected set; }
    public virtual string? SecondaryButtonContent { get; protected set; }

    public virtual ReactiveCommand<Unit, Unit> CloseWindowCommand { get; protected set; }
    public virtual ReactiveCommand<Unit, Unit> PrimaryButtonCommand { get; protected set; }
    public virtual ReactiveCommand<Unit, Unit> SecondaryButtonCommand { get; protected set; }

    /// <summary>
    /// The enum name becomes the file name, so Loader gives .../BaseMessageWindow/Loader.svg.
    /// </summary>
    public string OverlayIconPath => $"/Assets/icons/BaseMessageWindow/{OverlayIcon}.svg";

    public bool IsOverlayIconRotating => OverlayIcon == BaseMessageOverlayIcon.Loader;

    public abstract BaseMessageOverlayIcon OverlayIcon { get; }

    public bool CloseButtonVisible => CloseWindowCommand is not null;

    /// <summary>
    /// A button shows if either its command or its text is set.
    /// </summary>
    public bool PrimaryButtonVisible => (PrimaryButtonCommand is not null || PrimaryButtonContent is not null);

    public bool SecondaryButtonVisible => (SecondaryButtonCommand is not null || SecondaryButtonContent is not null);

    public bool AreButtonsPanelVisible => PrimaryButtonVisible || SecondaryButtonVisible;
}
