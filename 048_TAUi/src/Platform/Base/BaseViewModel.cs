using System;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Converters;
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

    /// <summary>
    /// The windows bind their Icon to IconPath: a resource path becomes a WindowIcon through
    /// Avalonia's XAML icon converter (the path is absolute, as a binding has no base address).
    /// </summary>
    static BaseViewModel()
    {
        TypeDescriptor.AddAttributes(typeof(WindowIcon), new TypeConverterAttribute(typeof(IconTypeConverter)));
    }

    public event EventHandler? ClosingRequest;

    public virtual string Title { get; set; } = "Garnetix-Агент";

    public virtual string IconPath { get; set; } = "avares://BelsaNia/Assets/taAvaloniaSupport.ico";

    public Bitmap? BitMapIcon => _bitMapIcon ??= ImageHelper.LoadFromResource(IconPath);

    protected virtual void OnClosingRequest()
    {
        ClosingRequest?.Invoke(this, EventArgs.Empty);
    }
}
