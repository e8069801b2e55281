using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Avalonia.Threading;
using Eto.Forms;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces.Icon;
using TA.Ui.Model;
using TA.Ui.Platform.Base;

namespace TA.Ui.Platform.Unix.TrayIcon;

/// <summary>
/// The tray icon for Linux desktops whose D-Bus has no StatusNotifierWatcher: an Eto.Forms
/// TrayIndicator (GTK status icon) with a context menu built from the model's elements. Menu clicks
/// run the model's commands on the Avalonia UI thread.
/// </summary>
public class LinuxNotifyIconETO : INotifyIcon
{
    private readonly TrayIconModelInternal _model;
    private readonly TrayIndicator _indicator;

    public LinuxNotifyIconETO(TrayIconModelInternal model)
    {
        _model = model;
        EnsureEtoPlatform();
        _indicator = new TrayIndicator
        {
            Title = model.ToolTip,
            Menu = BuildMenu(model.Menu)
        };
        _indicator.Show();
    }

    public void AppendModeInfo(bool isTerminal, string masterVersion)
    {
        Dispatcher.UIThread.Post(() => _model.AppendModeInfo(isTerminal, masterVersion));
    }

    public void TurnOnTrayIcon()
    {
        _indicator.Show();
    }

    public void TurnOffTrayIcon()
    {
        _indicator.Hide();
    }

    public void Remove()
    {
        _indicator.Hide();
        _indicator.Dispose();
    }

    public void UpdateToolTip(string text)
    {
        _model.ToolTip = text;
        _indicator.Title = text;
    }

    public void InitServiceCollection(IServiceProvider serviceProvider)
    {
        Dispatcher.UIThread.Post(() => _model.InitServiceCollection(serviceProvider));
    }

    /// <summary>
    /// Eto's GTK platform when the machine has it, else the platform named by the
    /// ETO_PLATFORM setting (the headless stand-in here).
    /// </summary>
    private static void EnsureEtoPlatform()
    {
        if (Eto.Platform.Instance != null)
            return;

        Eto.Platform? platform = TryGetPlatform(Eto.Platforms.Gtk)
                                 ?? TryGetPlatform(Environment.GetEnvironmentVariable("ETO_PLATFORM") ?? "Eto.Headless.HeadlessPlatform, Eto.Headless");
        if (platform == null)
            throw new InvalidOperationException("Не найдена платформа Eto для иконки трея");

        LoggerHelper.LogInfo($"Иконка трея Eto на платформе {platform.ID}");
        Eto.Platform.Initialize(platform);
        _ = new Application(platform);
    }

    private static Eto.Platform? TryGetPlatform(string platformType)
    {
        try
        {
            return Eto.Platform.Get(platformType);
        }
        catch (Exception e)
        {
            LoggerHelper.LogInfo($"Платформа Eto {platformType} недоступна: {e.Message}");
            return null;
        }
    }

    private static ContextMenu BuildMenu(IEnumerable<TrayIconMenuElement> elements)
    {
        var menu = new ContextMenu();
        foreach (TrayIconMenuElement element in elements)
        {
            if (element.IsVisible)
                menu.Items.Add(BuildItem(element));
        }
        return menu;
    }

    private static MenuItem BuildItem(TrayIconMenuElement element)
    {
        if (element.IsSeparator)
            return new SeparatorMenuItem();

        var item = new ButtonMenuItem { Text = element.Header ?? string.Empty, Enabled = element.IsEnabled };
        if (element.Children is { Count: > 0 })
        {
            foreach (TrayIconMenuElement child in element.Children)
            {
                if (child.IsVisible)
                    item.Items.Add(BuildItem(child));
            }
        }

        item.Click += (_, _) =>
        {
            if (element.OnClick != null)
                Dispatcher.UIThread.Post(() => element.OnClick.Execute().Subscribe());
        };
        element.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(TrayIconMenuElement.Header))
                item.Text = element.Header ?? string.Empty;
            else if (e.PropertyName == nameof(TrayIconMenuElement.IsEnabled))
                item.Enabled = element.IsEnabled;
        };
        return item;
    }
}
