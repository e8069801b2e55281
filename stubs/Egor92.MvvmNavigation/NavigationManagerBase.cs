// Stand-in for the Egor92.MvvmNavigation fork obveLin uses: keys registered to view factories, shown
// in one content control; Navigate keeps a view, NavigateEphemeral shows one with a given view model,
// ClearView empties the frame and tells why (a NavArg) through ViewCleared.
using Avalonia.Controls;
using Egor92.MvvmNavigation.Abstractions;

namespace Egor92.MvvmNavigation.Abstractions
{
    /// <summary>Why a view was left or cleared.</summary>
    public enum NavArg { Empty, Forward, Backward, Back, Clear, OK, Cancel, Submit }

    public class NavigationEventArgs(object navigationKey, object? navigationArg) : EventArgs
    {
        public object NavigationKey { get; } = navigationKey;
        public object? NavigationArg { get; } = navigationArg;
    }

    /// <summary>A view model told when its view is navigated to.</summary>
    public interface INavigatedToAware
    {
        void OnNavigatedTo(object? arg);
    }

    public interface INavigationManager
    {
        string? Current { get; }
        event EventHandler<NavigationEventArgs>? Navigated;
        void Navigate(string navigationKey, object? arg = null);
    }
}

namespace Egor92.MvvmNavigation
{
    public abstract class NavigationManagerBase(ContentControl frameControl) : INavigationManager
    {
        private readonly Dictionary<string, (Func<Control> View, Func<object?>? ViewModel)> _registrations = new(StringComparer.Ordinal);
        private readonly Dictionary<string, Control> _views = new(StringComparer.Ordinal);

        public ContentControl FrameControl { get; } = frameControl;
        public string? Current { get; private set; }
        public bool CanClickAwayToClear { get; set; } = true;

        public event EventHandler<NavigationEventArgs>? Navigated;
        public event EventHandler<NavigationEventArgs>? ViewCleared;

        /// <summary>
        /// Registers the view shown for a key; the view model factory (when given) makes its
        /// DataContext the first time the view is shown.
        /// </summary>
        public void Register(string navigationKey, Func<Control> viewFactory, Func<object?>? viewModelFactory = null)
        {
            _registrations[navigationKey] = (viewFactory, viewModelFactory);
            _views.Remove(navigationKey);
        }

        public bool IsRegistered(string navigationKey) => _registrations.ContainsKey(navigationKey);

        public void Navigate(string navigationKey, object? arg = null)
        {
            if (!_views.TryGetValue(navigationKey, out var view))
            {
                var registration = Registration(navigationKey);
                view = registration.View();
                if (registration.ViewModel != null) view.DataContext = registration.ViewModel();
                _views[navigationKey] = view;
            }
            Show(navigationKey, view, arg);
        }

        /// <summary>
        /// Shows a new view for the key with the given view model (arg) as its DataContext; the view
        /// is not kept. isRefresh true re-shows the current view with the new view model.
        /// </summary>
        public void NavigateEphemeral(string navigationKey, object? arg = null, bool? isRefresh = null)
        {
            Control view = isRefresh == true && Current == navigationKey && FrameControl.Content is Control current
                ? current
                : Registration(navigationKey).View();
            view.DataContext = arg ?? Registration(navigationKey).ViewModel?.Invoke();
            Show(navigationKey, view, arg);
        }

        /// <summary>
        /// Empties the frame. ViewCleared is raised while Current still names the cleared view; arg
        /// (a NavArg or the dialog's own result) tells why.
        /// </summary>
        public void ClearView(object? arg = null)
        {
            var cleared = Current;
            FrameControl.Content = null;
            if (cleared != null) ViewCleared?.Invoke(this, new NavigationEventArgs(cleared, arg));
            if (Current == cleared) Current = null;
        }

        private (Func<Control> View, Func<object?>? ViewModel) Registration(string navigationKey) =>
            _registrations.TryGetValue(navigationKey, out var registration)
                ? registration
                : throw new InvalidOperationException($"No view registered for navigation key \"{navigationKey}\".");

        private void Show(string navigationKey, Control view, object? arg)
        {
            FrameControl.Content = view;
            Current = navigationKey;
            (view.DataContext as INavigatedToAware)?.OnNavigatedTo(arg);
            Navigated?.Invoke(this, new NavigationEventArgs(navigationKey, arg));
        }
    }
}
