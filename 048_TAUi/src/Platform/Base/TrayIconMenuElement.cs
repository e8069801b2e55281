using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;

namespace TA.Ui.Platform.Base;

/// <summary>
/// One item of the tray menu; header and enabled state raise changes, so the shown menu follows them.
/// </summary>
public class TrayIconMenuElement : ReactiveObject
{
    private string? _header;
    private bool _isEnabled = true;
    private bool _isVisible = true;

    public string? Header
    {
        get => _header;
        set => this.RaiseAndSetIfChanged(ref _header, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }

    public bool IsSeparator { get; set; }

    public ReactiveCommand<Unit, Unit>? OnClick { get; set; }

    public string? IconPath { get; set; }

    public List<TrayIconMenuElement>? Children { get; set; }
}
