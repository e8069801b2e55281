/*
 * A row for one view-model property that also carries the reflected property used to write the
 * value back.
 */
using ReactiveUI;

namespace TA.Ui.Window.TestWindows.ViewModel;

public class PropertyInfo : BaseSettingsInfo
{
    private System.Reflection.PropertyInfo _propertyInfo;

    public System.Reflection.PropertyInfo Info
    {
        get => _propertyInfo;
        set => this.RaiseAndSetIfChanged(ref _propertyInfo, value);
    }
}
