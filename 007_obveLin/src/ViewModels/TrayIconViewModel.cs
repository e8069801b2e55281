/*
 * Owns the application's tray icon and its native menu. The menu lists each configured mount, with
 * open and mount/unmount actions, followed by Open settings and Quit. The constructor creates the
 * icon, chooses how the menu is kept current on each platform, and registers the icon with the
 * application. RemakeMenuItems rebuilds the whole menu on the UI thread from EnabledMounts. The
 * window, settings and quit commands use callbacks supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Avalonia.Threading;
using obveLin.Models;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using obveLin.Views;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;

namespace obveLin.ViewModels;

public partial class TrayIconViewModel : ViewModelBase
{
    private readonly Action _applicationQuitAction;
    private readonly Action _windowShowAction;
    private readonly MountConfigService _mountConfigService;
    private readonly NativeMenu nativeMenu;
    /// <summary>
    /// These fixed items go before and after the mount list on every rebuild, and the same
    /// instances are added again after each Clear.
    /// </summary>
    private readonly List<NativeMenuItem> startItems;
    private readonly List<NativeMenuItem> endItems;

    public TrayIconViewModel(
        string navKey,
        INavigationManagerContainer navigationManager,
        IQuaronexMountService quaronexMountService,
        MountConfigService mountConfigService,
        Action applicationQuitAction,
        Action windowShowAction
        ) : base(navKey, navigationManager)
    {
        _applicationQuitAction = applicationQuitAction;
        _windowShowAction = windowShowAction;
        _mountConfigService = mountConfigService;

        TrayIcon icon = new TrayIcon()
        {
            //OSX tray icon
            Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://miraVio-gui/Assets/miraVio_trayIcon_template.png"))),
            ToolTipText = "Object Mount",

        };
        // Marks the icon as a template image so macOS can recolour it for light and dark menu
        // bars.
        MacOSProperties.SetIsTemplateIcon(icon, true);



        nativeMenu = [];

        startItems = [];
        endItems =
        [
            new NativeMenuItem("Open settings") { Command = OpenSettingsCommand },
            new NativeMenuItem("Quit") { Command = QuitApplicationCommand }
        ];

        // On macOS the menu is rebuilt only when the menu bar signals NeedsUpdate. Elsewhere it is
        // built now and rebuilt whenever the mounts collection changes: the Linux tray never
        // raises NeedsUpdate.
        if (OperatingSystem.IsMacOS())
        {
            nativeMenu.NeedsUpdate += (object? sender, EventArgs args) => { RemakeMenuItems(); };

        }
        else if (!WindowsHelper.IsOSWindows)
        {
            RemakeMenuItems();
        }
        else
        {
            //on desktop environments with proper tray support, use a left click 
            icon.Command = OpenWindowCommand;

            // The menu is still built up front here, since only macOS rebuilds it on NeedsUpdate.
            RemakeMenuItems();            
            icon.Clicked += (object? sender, EventArgs args) => { Logger.Log("was clicked"); };
        }

        icon.Menu = nativeMenu;
        TrayIcon.SetIcons(Application.Current!, [icon]);
        if (!OperatingSystem.IsMacOS())
        {
            // Every change to the mounts collection triggers a full rebuild. RemakeMenuItems moves
            // the work onto the UI thread, so this handler may be raised from any thread.
            quaronexMountService.AddMountsCollectionChangedHandler(RemakeMenuItems);
        }


    }

    /// <summary>
    /// Despite the name, returns one top-level entry for every configured mount, enabled or not,
    /// and the checkbox shows whether it is enabled. Each entry has a submenu of Open, a separator
    /// and Mount or Unmount.
    /// </summary>
    public List<NativeMenuItem> EnabledMounts
    {
        get
        {
            try
            {
                // The service is resolved from Ioc.Default on each read, not taken from the
                // constructor argument. Any exception, such as the service not being registered,
                // makes the property return an empty list, which the menu shows as "No mounts
                // configured".
                return Ioc.Default.GetRequiredService<IQuaronexMountService>().MountsConfig.Mounts
                    .Aggregate(new List<NativeMenuItem>(), (List<NativeMenuItem> menu, QuaronexMount mount) =>
                    {
                        // While a mount's state is changing, its header gets an hourglass suffix
                        // and the entry is disabled.
                        NativeMenuItem mountSelectionParent = new NativeMenuItem()
                        {
                            Header = mount.InProgress ? $"{mount.MountName} ⌛" : mount.MountName,
                            ToggleType = NativeMenuItemToggleType.CheckBox,
                            IsChecked = mount.Enabled,
                            IsEnabled = !mount.InProgress,
                        };

                        //if the mount is in the process of being enabled or disabled, mark it as such
                        if (mount.InProgress)
                        {
                            mountSelectionParent.ToolTip = "Mount state changing";

                        }
                        //menu item for opening the mount in file manager
                        NativeMenuItem openMountItem = new NativeMenuItem()
                        {
                            Header = "Open",
                        };


                        // Open is usable only on a mount that is enabled and not changing state.
                        // For example, an enabled mount with InProgress true falls to the second
                        // branch and shows "Mount state changing".
                        if (mount is not null && !mount.InProgress && mount.Enabled)
                        {
                            openMountItem.IsEnabled = true;
                            openMountItem.Command = new RelayCommand(() => OpenMountPoint(mount));
                        }
                        else if (mount.InProgress)
                        {
                            openMountItem.IsEnabled = false;
                            openMountItem.ToolTip = "Mount state changing";

                        }
                        else
                        {
                            openMountItem.IsEnabled = false;
                            openMountItem.ToolTip = "Mount disabled";
                        }


                        //menu item for toggling the mount
                        NativeMenuItem toggleMountItem = new NativeMenuItem()
                        {
                            Header = mount.Enabled ? "Unmount" : "Mount",
                            IsEnabled = !mount.InProgress
                        };

                        if (!mount.InProgress)
                        {
                            // Toggling only flips Enabled on the mount object; the menu itself is
                            // not rebuilt here.
                            toggleMountItem.Command = new RelayCommand(() => { mount.Enabled = !mount.Enabled; });
                        }
                        else
                        {
                            toggleMountItem.ToolTip = "Mount state changing";

                        }

                        mountSelectionParent.Menu = [
                            openMountItem,
                            new NativeMenuItemSeparator(),
                            toggleMountItem
                        ];

                        menu.Add(mountSelectionParent);
                        return menu;
                    });
            }
            catch
            {
                return [];
            }
        }
    }

    /// <summary>
    /// open the mount in the native file manager
    /// </summary>
    [RelayCommand]
    private void OpenMountPoint(QuaronexMount mount)
    {
        Logger.Log("opening " + mount.MountPath);

        PathUtil.OpenPathInFileManager(mount.MountPath);
    }

    /// <summary>
    /// open the settings window, navigate to settings page
    /// </summary>
    [RelayCommand]
    public void OpenSettings()
    {
        _windowShowAction();
        // Navigation is skipped when preferences are already current, so opening settings again
        // only brings the window forward.
        if (NavigationManagerContainer.MainNavigationManager.Current != "PreferencesView")
        {
            NavigationManagerContainer.MainNavigationManager.Navigate("PreferencesView");
        }

    }

    /// <summary>
    /// open the settings window
    /// </summary>
    [RelayCommand]
    public void OpenWindow()
    {

        _windowShowAction();
    }

    /// <summary>
    /// quits the GUI, after successful cleanup
    /// </summary>
    [RelayCommand]
    public async Task QuitApplication()
    {
        // Passed to the exit confirmation. It is null when the lifetime is not a classic desktop
        // one or has no main window.
        Window? mainWindow = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (!await ExitConfirmationHelper.ConfirmExitAsync(_mountConfigService, mainWindow))
        {
            return;

        }

        _applicationQuitAction();
    }



    /// <summary>
    /// reads mount configs, remakes the menu items
    /// </summary>
    [RelayCommand]
    public void RemakeMenuItems()
    {
        // Invoke runs the rebuild synchronously on the UI thread, so callers on background
        // threads, such as the mounts-changed handler, wait until the menu has been replaced.
        Dispatcher.UIThread.Invoke(() =>
        {

            // For two mounts on Linux the rebuilt menu is: separator, "Mounts" label, two mount
            // entries, separator, Open settings, Quit. On Windows with no mounts it is:
            // placeholder, separator, Open settings, Quit.
            nativeMenu.Items.Clear();
            nativeMenu.Items.AddRange(startItems);
            if (!WindowsHelper.IsOSWindows)
            {
                nativeMenu.Items.Add(new NativeMenuItemSeparator());
            }

            List<NativeMenuItem> mountToggleItems = this.EnabledMounts;

            if (mountToggleItems.Count > 0)
            {
                //only linux desktops reliably support separator labels
                if (!WindowsHelper.IsOSWindows)
                {
                    nativeMenu.Items.Add(new NativeMenuItem("Mounts") { IsEnabled = false });

                }

                nativeMenu.Items.AddRange(mountToggleItems);

            }
            else
            {
                // The placeholder is disabled only on Windows; elsewhere it stays enabled but has
                // no command.
                if (WindowsHelper.IsOSWindows)
                {
                    nativeMenu.Items.Add(new NativeMenuItem("No mounts configured") { IsEnabled = false });

                }
                else
                {
                    nativeMenu.Items.Add(new NativeMenuItem("No mounts configured"));
                }


            }
            nativeMenu.Items.Add(new NativeMenuItemSeparator());

            nativeMenu.Items.AddRange(endItems);


        });

    }
}
