using System;
using Avalonia.Media.Imaging;
using ReactiveUI;
using TA.Ui.Support;

namespace TA.Ui.Platform.Base;

/// <summary>
/// Base of the windows' view models: the window closes when its view model raises ClosingRequest
/// (BaseCustomWindow.AddCloseEvent); the title bar shows Title and the icon at IconPath.
/// </summary>
public abstract class BaseViewModel : ReactiveObject
{
    private Bitmap? _bitMapIcon;

    public event EventHandler? ClosingRequest;

    public virtual string Title { get; set; } = "Garnetix-Агент";

    public virtual string IconPath { get; set; } = "/Assets/taAvaloniaSupport.ico";

    public Bitmap? BitMapIcon => _bitMapIcon ??= ImageHelper.LoadFromResource(IconPath);

    protected virtual void OnClosingRequest()
    {
        ClosingRequest?.Invoke(this, EventArgs.Empty);
    }
}
