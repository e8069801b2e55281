/*
 * Returned in place of a real view model to mark an item for skipping; SkipNext picks the
 * continuation.
 */
using obveLin.Navigation;

namespace obveLin.ViewModels;

public class SkipItem(INavigationManagerContainer navigationManagerContainer, bool skipNext = false) : ViewModelBase("NavigationCaptain.SKIP", navigationManagerContainer)
{
    public bool SkipNext { get; } = skipNext;
}
