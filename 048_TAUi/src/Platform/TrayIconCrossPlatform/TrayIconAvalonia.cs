using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Threading;
using TA.Ui.Interfaces.Icon;
using TA.Ui.Model;
using TA.Ui.Platform.Base;
using TA.Ui.Support;

namespace TA.Ui.Platform.TrayIconCrossPlatform;

/// <summary>
/// The tray icon over Avalonia's TrayIcon (on Linux a StatusNotifierItem on D-Bus): its native menu
/// is built from the model's elements and follows their header, enabled and visible changes.
/// </summary>
public class TrayIconAvalonia : INotifyIcon
{
    private readonly TrayIconModelInternal _model;

    public TrayIconAvalonia(TrayIconModelInternal model, string iconPath = "/Assets/taAvaloniaSupport.ico")
    {
        _model = model;
        TrayIcon = new TrayIcon
        {
            ToolTipText = model.ToolTip,
            Menu = BuildMenu(model.Menu),
            IsVisible = true
        };
        try
        {
            TrayIcon.Icon = new WindowIcon(AssetLoader.Open(new Uri($"avares://{typeof(App).Assembly.GetName().Name}/{iconPath.TrimStart('/')}")));
        }
        catch (Exception e)
        {
            Common.Support.LoggerHelper.LogErrorOfWork(e, "Не удалось загрузить иконку трея");
        }

        if (Application.Current is { } app)
            TrayIcon.SetIcons(app, new TrayIcons { TrayIcon });
    }

    public TrayIcon TrayIcon { get; }

    public void AppendModeInfo(bool isTerminal, string masterVersion)
    {
        OnUiThread(() => _model.AppendModeInfo(isTerminal, masterVersion));
    }

    public void TurnOnTrayIcon()
    {
        OnUiThread(() => TrayIcon.IsVisible = true);
    }

    public void TurnOffTrayIcon()
    {
        OnUiThread(() => TrayIcon.IsVisible = false);
    }

    public void Remove()
    {
        OnUiThread(() =>
        {
            TrayIcon.IsVisible = false;
            TrayIcon.Dispose();
        });
    }

    public void UpdateToolTip(string text)
    {
        OnUiThread(() =>
        {
            _model.ToolTip = text;
            TrayIcon.ToolTipText = text;
        });
    }

    public void InitServiceCollection(IServiceProvider serviceProvider)
    {
        OnUiThread(() => _model.InitServiceCollection(serviceProvider));
    }

    private static NativeMenu BuildMenu(IEnumerable<TrayIconMenuElement> elements)
    {
        var menu = new NativeMenu();
        foreach (TrayIconMenuElement element in elements)
            menu.Items.Add(BuildItem(element));
        return menu;
    }

    private static NativeMenuItemBase BuildItem(TrayIconMenuElement element)
    {
        if (element.IsSeparator)
            return new NativeMenuItemSeparator { IsVisible = element.IsVisible };

        var item = new NativeMenuItem
        {
            Header = element.Header,
            IsEnabled = element.IsEnabled,
            IsVisible = element.IsVisible,
            Command = element.OnClick
        };
        if (!string.IsNullOrEmpty(element.IconPath))
        {
            try
            {
                item.Icon = ImageHelper.LoadFromResource(element.IconPath);
            }
            catch (Exception e)
            {
                Common.Support.LoggerHelper.LogErrorOfWork(e, "Не удалось загрузить иконку пункта меню " + element.IconPath);
            }
        }

        if (element.Children is { Count: > 0 })
            item.Menu = BuildMenu(element.Children);

        element.PropertyChanged += (_, e) =>
        {
            switch (e.PropertyName)
            {
                case nameof(TrayIconMenuElement.Header):
                    item.Header = element.Header;
                    break;
                case nameof(TrayIconMenuElement.IsEnabled):
                    item.IsEnabled = element.IsEnabled;
                    break;
                case nameof(TrayIconMenuElement.IsVisible):
                    item.IsVisible = element.IsVisible;
                    break;
            }
        };
        return item;
    }

    private static void OnUiThread(Action action)
    {
        if (Dispatcher.UIThread.CheckAccess())
            action();
        else
            Dispatcher.UIThread.Post(action);
    }
}
