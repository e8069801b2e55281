using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;

namespace ZenbeTraViewer;

public static class Program
{
    [STAThread]
    public static void Main(string[] args) =>
        AppBuilder.Configure<ViewerApp>().UsePlatformDetect().UseReactiveUI().StartWithClassicDesktopLifetime(args);
}

/// <summary>The host's part: the theme, the libraries' resources and styles, one window.</summary>
public class ViewerApp : Application
{
    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        var baseUri = new Uri("avares://ZenbeTraViewer");
        foreach (var resources in new[] { "avares://ZenbeTra.Controls/src/Themes/Theme.axaml", "avares://ZenbeTra.Dialogs/src/Themes/Dialogs.axaml" })
            Resources.MergedDictionaries.Add(new ResourceInclude(baseUri) { Source = new Uri(resources) });
        foreach (var styles in new[] { "Themes/Styles.axaml", "Control/PTZControl.axaml", "CompiledAvaloniaXaml/TimelineSlider.axaml", "ZenbeTra/Controls/TimeSelectors/CustomTimePicker.axaml",
                     "ZenbeTra/Controls/IVSControl.axaml", "ZenbeTra/Controls/ExportRecording/ExportRecordingControl.axaml", "ZenbeTra/ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml" })
            Styles.Add(new StyleInclude(baseUri) { Source = new Uri("avares://ZenbeTra.Controls/src/" + styles) });
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new ViewerWindow();
        base.OnFrameworkInitializationCompleted();
    }
}
