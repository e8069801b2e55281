/*
 * Backs a daemon status panel: it fills its labels and button captions, then wires four buttons to
 * hiding the window, a quit confirmation overlay, a password-gated S3 browser and a test functions
 * view. Overlays and views are shown through a DaemonContentHost, found as an ancestor or anywhere
 * under the top-level window. At runtime the DI constructor must be used.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using QuataVik.Properties;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.UI;

namespace QuataVik.Views;

public partial class DaemonView : UserControl
{
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    private readonly IViewFactory _viewFactory;
    private readonly IQuitService _quitService;

    public DaemonView()
    {
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            InitializeComponent();
            return;
        }

        // Outside the designer the parameterless constructor always throws, so DI has to supply
        // the factory and quit service.
        throw new InvalidOperationException("DaemonView must be created via DI.");
    }

    public DaemonView(IViewFactory viewFactory, IQuitService quitService)
    {
        _viewFactory = viewFactory;
        _quitService = quitService;

        InitializeComponent();

        // InitializeComponent must run first so the named controls exist when the resolver looks
        // them up.
        var lblRunning = LegacyUiControlResolver.Required<TextBlock>(this, nameof(LblRunning));
        var lblHint = LegacyUiControlResolver.Required<TextBlock>(this, nameof(LblHint));
        var openTestButton = LegacyUiControlResolver.Required<Button>(this, nameof(OpenTestFunctionsButton));
        var openS3Button = LegacyUiControlResolver.Required<Button>(this, nameof(OpenS3BrowserButton));
        var hideButton = LegacyUiControlResolver.Required<Button>(this, nameof(HideButton));
        var quitButton = LegacyUiControlResolver.Required<Button>(this, nameof(QuitButton));

        lblRunning.Text = Properties.Resources.DAEMON_SERVICE_RUNNING;
        lblHint.Text = Properties.Resources.DAEMON_HINT_TEXT;
        openTestButton.Content = "Testovací Funkce";
        openS3Button.Content = Properties.Resources.DAEMON_BTN_S3_DEBUG;
        hideButton.Content = Properties.Resources.DAEMON_BTN_HIDE;
        quitButton.Content = Properties.Resources.DAEMON_BTN_QUIT;

        // Hide does nothing when the top-level is not a Window, since ResolveWindow then returns
        // null.
        hideButton.Click += (_, _) => ResolveWindow()?.Hide();
        quitButton.Click += (_, _) => ShowQuitOverlay();
        openTestButton.Click += (_, _) => ShowTestFunctions();
        openS3Button.Click += (_, _) => ShowS3BrowserOverlay();
    }

    private Window? ResolveWindow()
    {
        return TopLevel.GetTopLevel(this) as Window;
    }

    private DaemonContentHost? ResolveHost()
    {
        // The ancestor search comes first; the window-wide search below covers a view placed
        // outside the host and takes the first host found, or null.
        var host = this.FindAncestorOfType<DaemonContentHost>();
        if (host != null)
        {
            return host;
        }

        var window = ResolveWindow();
        return window?.GetVisualDescendants().OfType<DaemonContentHost>().FirstOrDefault();
    }

    private void ShowQuitOverlay()
    {
        var host = ResolveHost();
        // With no host found, the click is silently ignored.
        if (host == null)
        {
            return;
        }
        
        // The callback passed to the confirm view only closes the overlay; quitting is left to the
        // quit service the view receives.
        host.ShowOverlay(new InternalQuitConfirmView(() =>
        {
            host.CloseOverlay();
        }, _quitService), 520);
    }

    private void ShowS3BrowserOverlay()
    {
        var host = ResolveHost();
        if (host == null)
        {
            return;
        }
        
        host.ShowOverlay(new InternalPasswordPromptView(result =>
        {
            // The overlay closes whatever the result; only a true result opens the S3 browser in
            // the host.
            host.CloseOverlay();
            if (!result)
            {
                return;
            }
            // _viewFactory is null only in design-mode instances, which is when this throw is
            // reached.
            var factory = _viewFactory ?? throw new InvalidOperationException("IViewFactory is not available.");
            host.Show(factory.Create<S3BrowserView>());
        }));
    }

    private void ShowTestFunctions()
    {
        var host = ResolveHost();
        if (host == null)
        {
            return;
        }

        // Test functions open directly in the host, with no password prompt.
        var factory = _viewFactory ?? throw new InvalidOperationException("IViewFactory is not available.");
        var view = factory.Create<TestFunctionsView>();
        host.Show(view);
    }
}
