/*
 * A row for one constructor parameter, adding a notifying hint shown in the empty input.
 */
using ReactiveUI;

namespace TA.Ui.Window.TestWindows.ViewModel;

public class ParameterInfo : BaseSettingsInfo
{
    private string _watermark;
    public string Watermark
    {
        get => _watermark;
        set => this.RaiseAndSetIfChanged(ref _watermark, value);
    }
}
