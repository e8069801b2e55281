using System.Collections.Generic;
using System.Windows.Input;
using ReactiveUI;
using QuataVik.Services;

namespace QuataVik.ViewModels;

/// <summary>
/// One named capture group of a pairing rule, with its value type.
/// </summary>
public sealed class PairingCaptureGroupDraft : ReactiveObject
{
    private string _name = string.Empty;
    private string _type = "integer";

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value ?? string.Empty);
    }

    /// <summary>
    /// The value type of the capture; an unknown type falls back to "string".
    /// </summary>
    public string Type
    {
        get => _type;
        set
        {
            // Unknown or null values are stored as "string", so the setter never fails and Type
            // always holds a catalog entry.
            var type = PairingPolicyCatalog.IsKnownCaptureValueType(value) ? value : "string";
            this.RaiseAndSetIfChanged(ref _type, type);
        }
    }

    public IReadOnlyList<string> TypeChoices => PairingPolicyCatalog.CaptureValueTypes;

    public ICommand RemoveCommand { get; internal set; }

    internal PairingCaptureGroupDraft Clone()
    {
        // RemoveCommand is not copied; the clone has none until its owner sets one.
        return new PairingCaptureGroupDraft { Name = Name, Type = Type };
    }
}
