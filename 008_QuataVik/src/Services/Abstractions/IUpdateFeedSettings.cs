/*
 * Reads the update feed profiles on offer and the current selection, and changes the selection,
 * returning an error message when the change is rejected.
 */
namespace QuataVik.Services.Abstractions;

public interface IUpdateFeedSettings
{
    IReadOnlyList<UpdateFeedOption> GetOptions();
    string GetSelectedProfile();
    string GetCustomFeedUrl();
    string GetEffectiveFeedUrl();
    bool TrySetSelection(string profile, string customFeedUrl, out string error);
}
