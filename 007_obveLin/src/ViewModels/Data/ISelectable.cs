namespace obveLin.ViewModels.Data;

/// <summary>
/// A list row the user can tick.
/// </summary>
public interface ISelectable
{
    bool IsSelected { get; set; }
}
