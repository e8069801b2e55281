/*
 * Builds and caches the main window. Each build creates a MainWindow through the view factory,
 * prepares its startup visibility, attaches a new MainViewModel, calls StartInit and then stores
 * the window. GetOrCreate reuses the stored window once one exists. TryGet returns the stored
 * window or null and never builds one. Reinitialize always builds a fresh window and replaces the
 * stored one.
 */
using Avalonia.Controls.ApplicationLifetimes;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Views;
using QuataVik.ViewModels;

namespace QuataVik.Services.Startup
{
    internal sealed class MainWindowFactory : IMainWindowFactory
    {
        private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
        private readonly IUiVisibilityService _uiVisibility;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// Null until the first GetOrCreate or Reinitialize call, after which it holds the most
        /// recently built window.
        /// </summary>
        private IMainWindowShell? _mainWindow;

        public MainWindowFactory(
            IUiVisibilityService uiVisibility,
            IViewModelFactory viewModelFactory,
            IViewFactory viewFactory)
        {
            _uiVisibility = uiVisibility;
            _viewModelFactory = viewModelFactory;
            _viewFactory = viewFactory;
        }

        public IMainWindowShell GetOrCreate(IClassicDesktopStyleApplicationLifetime desktop)
        {
            if (_mainWindow is not null)
            {
                return _mainWindow;
            }

            var window = _viewFactory.Create<MainWindow>();
            _uiVisibility.PrepareForStartup(window);
            _logger.Debug("ui.mainwindow.created reason=factory:create");
            window.DataContext = _viewModelFactory.Create<MainViewModel>();
            _logger.Debug("ui.mainwindow.viewmodel-attached vm={ViewModelType}", window.DataContext?.GetType().Name ?? "null");

            ((IMainWindowShell)window).StartInit();
            // The window is stored only after every earlier step succeeds, so if one throws,
            // nothing is cached and the next call builds again.
            _mainWindow = window;
            return window;
        }

        public IMainWindowShell? TryGet()
        {
            return _mainWindow;
        }

        /// <summary>
        /// Unlike GetOrCreate, this never checks the cache, and the previously stored window is
        /// replaced here without being closed.
        /// </summary>
        public void Reinitialize(IClassicDesktopStyleApplicationLifetime desktop)
        {
            var window = _viewFactory.Create<MainWindow>();
            _uiVisibility.PrepareForStartup(window);
            _logger.Debug("ui.mainwindow.created reason=factory:reinitialize");
            window.DataContext = _viewModelFactory.Create<MainViewModel>();
            _logger.Debug("ui.mainwindow.viewmodel-attached vm={ViewModelType}", window.DataContext?.GetType().Name ?? "null");

            ((IMainWindowShell)window).StartInit();
            _mainWindow = window;
        }
    }
}
