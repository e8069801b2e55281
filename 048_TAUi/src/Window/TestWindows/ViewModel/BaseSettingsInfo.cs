/*
 * Bindable base for one editable name/type/value row, where every setter raises a change
 * notification through ReactiveUI so the view updates.
 */
using ReactiveUI;

namespace TA.Ui.Window.TestWindows.ViewModel;

public abstract class BaseSettingsInfo : ReactiveObject
{
    private string _name;
    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    private string _typeName;
    public string TypeName
    {
        get => _typeName;
        set => this.RaiseAndSetIfChanged(ref _typeName, value);
    }

    private string _value;
    public string Value
    {
        get => _value;
        set => this.RaiseAndSetIfChanged(ref _value, value);
    }
}
