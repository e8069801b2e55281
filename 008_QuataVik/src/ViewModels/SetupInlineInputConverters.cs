using Avalonia.Data.Converters;
using Avalonia.Media;
using QuataVik.Services.Setup;

namespace QuataVik.ViewModels;

/// <summary>Converters of the setup wizard: which inline input a step shows, and its state chip colours.</summary>
public static class SetupInlineInputConverters
{
    public static readonly IValueConverter IsDataFolder =
        new FuncValueConverter<PropojkaSetupInlineInput, bool>(input => input == PropojkaSetupInlineInput.DataFolder);

    public static readonly IValueConverter IsManualSignIn =
        new FuncValueConverter<PropojkaSetupInlineInput, bool>(input => input == PropojkaSetupInlineInput.ManualSignIn);

    public static readonly IValueConverter StateChipBackground =
        new FuncValueConverter<PropojkaSetupStepState, IBrush>(state => state switch
        {
            PropojkaSetupStepState.Done => new SolidColorBrush(Color.FromRgb(0xDF, 0xF6, 0xDD)),
            PropojkaSetupStepState.Failed => new SolidColorBrush(Color.FromRgb(0xFD, 0xE7, 0xE9)),
            PropojkaSetupStepState.Running => new SolidColorBrush(Color.FromRgb(0xDE, 0xEC, 0xF9)),
            _ => new SolidColorBrush(Color.FromRgb(0xEE, 0xEE, 0xEE)),
        });

    public static readonly IValueConverter StateChipForeground =
        new FuncValueConverter<PropojkaSetupStepState, IBrush>(state => state switch
        {
            PropojkaSetupStepState.Done => new SolidColorBrush(Color.FromRgb(0x10, 0x7C, 0x10)),
            PropojkaSetupStepState.Failed => new SolidColorBrush(Color.FromRgb(0xC4, 0x2B, 0x1C)),
            PropojkaSetupStepState.Running => new SolidColorBrush(Color.FromRgb(0x00, 0x5A, 0x9E)),
            _ => new SolidColorBrush(Color.FromRgb(0x44, 0x44, 0x44)),
        });
}
