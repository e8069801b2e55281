using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.ViewModels;

/// <summary>
/// The error dialog's text: a one-line summary, the full message when it says more, and an
/// optional recovery button.
/// </summary>
public partial class CustomErrorDialogModel : ObservableObject
{
    private readonly RecoveryOption? _recovery;

    public string Summary { get; }
    public string FullDetails { get; }
    public bool HasDetails { get; }
    public bool HasRecovery => _recovery != null;
    public string RecoveryTitle => _recovery?.Title ?? "";

    public CustomErrorDialogModel(Exception e, RecoveryOption? recovery = null)
    {
        (Summary, HasDetails) = ErrorDisplayHelper.Summarize(e);
        FullDetails = e.Message;
        _recovery = recovery ?? (e as MountMightBeInUseException)?.RecoveryOption;
    }

    public CustomErrorDialogModel(string summary, string fullDetails, bool hasDetails)
    {
        Summary = summary;
        FullDetails = fullDetails;
        HasDetails = hasDetails;
    }

    [RelayCommand]
    private void Recovery() => _recovery?.Action();
}
