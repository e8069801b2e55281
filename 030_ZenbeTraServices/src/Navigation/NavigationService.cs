/*
 * Opens view models as windows, tracks them on NavigationViewStack, and ties each window's
 * lifetime to analytics and application shutdown. Navigate resolves the view model and builds its
 * window through ViewLocator. It hooks Opened to report the view and initialize the view model,
 * and hooks Closed to finalize the view model and either focus the next top window or shut down. A
 * non-modal navigation replaces the oldest stacked window, while a modal one is shown as a dialog
 * owned by the top window.
 */
using System.Diagnostics;
using System.Linq;
using ZenbeTra.Core;
using ZenbeTra.Core.ViewModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using ZenbeTra.Logging;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.User;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Message;
using System;
using ZenbeTra.Services.Device;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models;

namespace ZenbeTra.Services.Navigation
{
    public class NavigationService : INavigationService
    {
        private readonly ViewLocator _locator;
        private readonly IGlobalSettingsService _globalService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IInformationService _informationService;
        private readonly IDeviceService _deviceService;
        
        public NavigationService(IGlobalSettingsService globalService, IAnalyticsService analyticsService, IInformationService informationService, IDeviceService deviceService)
        {
            _locator = new ViewLocator();
            _globalService = globalService;
            _analyticsService = analyticsService;
            _informationService = informationService;
            _deviceService = deviceService;
        }

        /// <summary>
        /// Sends view data, then a session login with the hours elapsed since the stored
        /// SessionDuration time, the user type (Visitor when nobody is signed in) and the language
        /// (pt_BR when unset). Errors are only logged, so shutdown still proceeds.
        /// </summary>
        private void SendAnaliticsUserInfo()
        {
            try
            {
                _analyticsService.SendViewData();

                // If the stored text doesn't parse, sessionDuration stays DateTime.MinValue and
                // the reported hours count from year 1.
                System.DateTime.TryParse(_globalService.GetString(GlobalSettingsEnum.SessionDuration.ToString()), out System.DateTime sessionDuration);
                var timeSpan = System.DateTime.UtcNow - sessionDuration;

                var userService = DependencyManager.GetService<IUserService>();
                var user = userService.GetCurrentUser();

                _analyticsService.SendSessionLogin(timeSpan.TotalHours, user == null ? UserType.Visitor.ToString() : user.Type.ToString(), user?.Settings?.Language.ToString() ?? Language.pt_BR.ToString());
            }
            catch (Exception e)
            {
                Log.Error(e, "Send Analitics User Info");
            }
        }

        public bool NavigateTo<T>(object parameter) where T : ViewModelBase
        {
            return Navigate<T>(false, parameter);
        }

        public bool NavigateModal<T>(object parameter) where T : ViewModelBase
        {
            return Navigate<T>(true, parameter);
        }

        /// <summary>
        /// True when nameWindow occurs anywhere in the ToString() text of any window on the stack.
        /// </summary>
        public bool WindowsIsOpen(string nameWindow)
        {
            return NavigationViewStack.Current.ToList().Where(c => c.ToString().Contains(nameWindow)).Any();
        }

        public bool CloseModal()
        {
            var window = NavigationViewStack.Current.Last();

            if (window == null)
            {
                return false;
            }

            // A window whose DataContext is MainViewModel stays open here; the top window is
            // reactivated either way.
            if (window.DataContext.GetType().FullName != "ZenbeTra.ViewModels.MainViewModel")
            {
                NavigationViewStack.Current.Remove(window);
                window.Close();
            }

            if (NavigationViewStack.TopWindow != null)
            {
                NavigationViewStack.TopWindow.Activate();
            }
            else
            {
                return false;
            }

            return true;
        }

        public void OpenBrowser<T>(object parameter) where T : ViewModelBase
        {
            (string, string, bool)? param = parameter as (string, string, bool)?;

            // Expects a (string, string, bool) tuple. Item2 goes to the shell, which opens it with
            // its default handler, unless CheckUserIsAdminMac returns true, in which case T is
            // shown modally with the same parameter.
            if (!_informationService.CheckUserIsAdminMac())
            {
                Process.Start(new ProcessStartInfo(param?.Item2) { UseShellExecute = true });
            }
            else
            {
                NavigateModal<T>(parameter);
            }
        }

        public void CloseApplication()
        {
            // Acts only under a classic desktop lifetime, and sends the analytics and device
            // session reports before shutting down.
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                SendAnaliticsUserInfo();

                _deviceService.FinalizeAllSessionsAndSendReport();

                lifetime.Shutdown();
            }
        }

        private bool Navigate<T>(bool isModal, object parameter) where T : ViewModelBase
        {
            var viewModel = DependencyManager.GetViewModel<T>();

            if (viewModel == null)
            {
                return false;
            }

            if (_locator.Build(viewModel) is not Window view)
            {
                return false;
            }

            view.DataContext = viewModel;
            // The window leaves the stack before the count check, so closing the last window shuts
            // the app down, while any other close focuses the new top window.
            view.Closed += (sender, e) =>
            {
                NavigationViewStack.Current.Remove(view);

                viewModel.OnFinalized();

                _analyticsService.ReportExitView();

                if (NavigationViewStack.Current.Count == 0)
                {
                    if (Application.Current.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
                    {
                        SendAnaliticsUserInfo();
                        lifetime.Shutdown();
                    }
                }
                else
                {
                    NavigationViewStack.TopWindow.Focus();
                }
            };
            // OnInitialized runs only after the window has opened, so the view model gets its
            // parameter once the view exists.
            view.Opened += (sender, e) =>
            {
                _analyticsService.ReportEnterView(view.GetType().Name, !isModal);

                viewModel.OnInitialized(parameter);
            };

            // Both are read before the new view is added: lastWindow is the oldest stacked window
            // and topWindow is the owner of any dialog.
            var lastWindow = NavigationViewStack.Current.FirstOrDefault();
            var topWindow = NavigationViewStack.TopWindow;

            // Adding first keeps the stack non-empty when lastWindow closes below, so its Closed
            // handler refocuses instead of shutting down.
            NavigationViewStack.Current.Add(view);

            if (isModal && lastWindow != null)
            {
                view.ShowDialog(topWindow);
            }
            else
            {
                if (Application.Current.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
                {
                    // The new view becomes MainWindow before the old one closes; when the stack
                    // was empty, it is only assigned here and not shown.
                    lifetime.MainWindow = view;
                }

                if (lastWindow != null)
                {
                    view.Show();

                    lastWindow.Close();
                }
            }

            return true;
        }
    }
}
