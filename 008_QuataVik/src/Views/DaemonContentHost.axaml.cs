/*
 * Hosts a swappable main view with an overlay layered above it in one Grid, starting on a
 * factory-created DaemonView. The parameterless constructor works only in the designer; at runtime
 * the host must be built with an IViewFactory, which ShowHome needs to rebuild the home view.
 */
using System;
using Avalonia.Controls;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

public class DaemonContentHost : UserControl
{
    private readonly ContentControl _host;

    private readonly InternalOverlayHost _overlay;

    // Optional DI root: null in AXAML designer, non-null in runtime.
    private readonly IViewFactory? _viewFactory;

    public DaemonContentHost()
    {
        if (Design.IsDesignMode)
        {
            _host = new ContentControl();
            _overlay = new InternalOverlayHost();

            Grid root = new();
            root.Children.Add(_host);
            root.Children.Add(_overlay);

            Content = root;
            _viewFactory = null;
            return;
        }

        throw new InvalidOperationException("DaemonContentHost must be created via DI.");
    }

    public DaemonContentHost(IViewFactory viewFactory)
    {
        _viewFactory = viewFactory;

        _host = new ContentControl();
        _overlay = new InternalOverlayHost();

        Grid root = new();
        // The overlay is added after the host so the Grid draws it on top.
        root.Children.Add(_host);
        root.Children.Add(_overlay);

        Content = root;

        _host.Content = _viewFactory.Create<DaemonView>();
    }

    public void Show(Control view)
    {
        _host.Content = view;
    }

    public void ShowHome()
    {
        // The factory is non-null here because runtime instances come only from the factory
        // constructor.
        _host.Content = _viewFactory!.Create<DaemonView>();
    }

    public void ShowOverlay(Control view, double? maxHeight = null)
    {
        _overlay.Show(view, maxHeight);
    }

    public void CloseOverlay()
    {
        _overlay.Close();
    }
}
