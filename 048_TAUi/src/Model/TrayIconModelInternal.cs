/*
 * Builds and maintains the tray icon's menu as a tree of TrayIconMenuElement items. The
 * constructor builds the whole tree from the init parameters before any services exist, so
 * service-dependent items start with placeholder text or disabled. InitServiceCollection must be
 * called afterwards to resolve the tray actions and log provider and to enable the logging toggle.
 * Click commands lead to private handlers that forward to ITrayActions or IAgentLogProvider. Some
 * handlers, and AppendModeInfo, rewrite headers on elements that were kept in fields when the menu
 * was built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using TA.Services.Interfaces.LoggingProvider;
using TA.Ui.Common.Constants;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces;
using TA.Ui.Platform.Base;
using TA.Constants;

namespace TA.Ui.Model;

public class TrayIconModelInternal
{
    private readonly NotifyIconInitParams _trayIconParams;
    private ITrayActions? _trayActions;
    private IAgentLogProvider? _logProvider;

    /// <summary>
    /// These remember the mode last written by AppendModeInfo, so a repeated call with the same
    /// mode can return without touching the header.
    /// </summary>
    private bool _isModeAppended;
    private bool _lastIsTerminal;
    private TrayIconMenuElement? _versionToolTipElement;
    private TrayIconMenuElement? _logMenuElement;
    private TrayIconMenuElement? _createSvcDataElement;
    /// <summary>
    /// Starts at "0.0.0" and is replaced only by a non-empty version, so an empty version never
    /// overwrites one that was already stored.
    /// </summary>
    private string _currentMasterVersion = "0.0.0";

    /// <summary>
    /// These flags are read while InitMenu runs inside the constructor. The built elements copy the
    /// values, so changing a flag later does not change the menu.
    /// </summary>
    private bool _swEnabled = true;
    private bool _asEnabled = true;
    private bool _isSwitchProtocolEnabled = true;
    private bool _isInstallCertEnabled = true;


    public TrayIconModelInternal(NotifyIconInitParams trayIconParams)
    {
        _trayIconParams = trayIconParams;
        ToolTip = _trayIconParams.ToolTipText;
        Menu = InitMenu();
    }

    public List<TrayIconMenuElement> Menu { get; set; }

    public string ToolTip { get; set; }

    /// <summary>
    /// GetRequiredService throws when a service is not registered. Any exception from resolving or
    /// from updating the log item is logged and swallowed, which leaves the log item with its
    /// placeholder header and disabled.
    /// </summary>
    public void InitServiceCollection(IServiceProvider? serviceProvider)
    {
        try
        {
            _trayActions = serviceProvider?.GetRequiredService<ITrayActions>();
            _logProvider = serviceProvider?.GetRequiredService<IAgentLogProvider>();
            UpdateSwitchLogLevelMenuItem();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogErrorOfWork(ex, "Сервис не зарегистрирован в DI!");
        }
    }

    public void AppendModeInfo(bool isTerminal, string masterVersion)
    {
        try
        {
            // Returns early in two cases: in terminal mode when the previous call was also
            // terminal with the same master version, and in normal mode once normal mode has been
            // written. For example, two calls of (true, "2.1") in a row: the second returns here.
            // A call of (false, "") after (true, "2.1") goes on and rewrites the header.
            if (isTerminal == _lastIsTerminal &&
                _currentMasterVersion.Equals(masterVersion) &&
                isTerminal || !isTerminal && !_lastIsTerminal && _isModeAppended) return;

            // Terminal mode with an empty version only adds an info log line. The header is still
            // written, just without a version suffix.
            if (string.IsNullOrEmpty(masterVersion) & isTerminal)
                LoggerHelper.LogInfo("Данная версия мастер агента не поддерживает передачу информации о версионировании");

            StringBuilder appendedModePart = new("Режим: ");
            if (!isTerminal)
            {
                appendedModePart.Append("обычный");
            }
            else
            {
                appendedModePart.Append($"{Environment.NewLine}Терминальный");
                if (!string.IsNullOrEmpty(masterVersion))
                    appendedModePart.Append($" : {masterVersion}");
            }

            // The header is the static version text, a line break, then the mode part. For
            // terminal mode with "2.1" the mode part is the mode label, another line break, the
            // terminal label and " : 2.1".
            string appendedElement =
                $"{ContextItemsInfo.ToolTipVersionText}{Environment.NewLine}{appendedModePart}";
            if (_versionToolTipElement != null) _versionToolTipElement.Header = appendedElement;

            if (!string.IsNullOrEmpty(masterVersion)) _currentMasterVersion = masterVersion;

            // State changes only after the header is set, so if anything above throws, the old
            // state is kept and the next call tries again.
            _lastIsTerminal = isTerminal;
            _isModeAppended = true;
        }
        catch (Exception e)
        {
            LoggerHelper.LogInfo("Ошибка при установке текста");
            LoggerHelper.LogErrorOfWork(e);
        }
    }

    private void UpdateSwitchLogLevelMenuItem()
    {
        if (_logMenuElement == null)
            return;

        // The header names the action the next click will perform: the disable text while extended
        // logging is on, the enable text while it is off.
        _logMenuElement.Header = _logProvider.ExtendedLogging
            ? ContextItemsInfo.ContextMenuDisableExtendedLogging
            : ContextItemsInfo.ContextMenuEnableExtendedLogging;
        // The item is built disabled with a placeholder header. The first successful update
        // enables it.
        if (!_logMenuElement.IsEnabled) _logMenuElement.IsEnabled = true;
    }

    private void HandleSetupProxyServer()
    {
        _trayActions?.SettingsActions?.SetupProxyServer();
    }

    private void HandleSetupWorkplace()
    {
        _trayActions?.SettingsActions.SetupWorkplace();
    }

    private void HandleSwitchLogLevel()
    {
        // Toggles through the provider, then re-reads ExtendedLogging, so the header follows the
        // provider's real state instead of assuming the switch took effect.
        _logProvider.SwitchGlobalLogLevel();
        UpdateSwitchLogLevelMenuItem();
    }

    private void HandleCreateSvcDataArchClick()
    {
        try
        {
            // The progress header and disabled state stop a second archive request while one runs,
            // and the completion callback restores both. When tray or help actions are absent, the
            // callback never runs and the item stays in its progress state.
            _createSvcDataElement.Header = _trayIconParams.ToolTipPrepareArchiveWithServiceDataProgress;
            _createSvcDataElement.IsEnabled = false;
            _trayActions?.HelpActions?.PrepareArchiveWithServiceData(
                () =>
                {
                    _createSvcDataElement.Header = _trayIconParams.ToolTipPrepareArchiveWithServiceData;
                    _createSvcDataElement.IsEnabled = true;
                });
        }
        catch (Exception e)
        {
            LoggerHelper.LogErrorOfWork(e, "Ошибка при попытке собрать данные в архив!");
        }
    }

    private void HandleSwitchProtocol()
    {
        _trayActions?.SettingsActions?.SwitchProtocol();
    }

    private void HandleInstallCertClick()
    {
        _trayActions?.SettingsActions?.InstallCertificate();
    }

    private void HandleOSAutoImport()
    {
        _trayActions?.SettingsActions?.AutoImportFilesInOnlineSprinter();
    }

    private void OpenLogsDir()
    {
        _trayActions?.HelpActions?.OpenLogsDirectory();
    }

    private void SendServiceData()
    {
        _trayActions?.HelpActions?.SendServiceData();
    }

    private void HandleAutoSign()
    {
        _trayActions?.SettingsActions?.AutoSignDocs();
    }

    private void CloseApp()
    {
        _trayActions?.CloseApp();
    }

    private List<TrayIconMenuElement> InitMenu()
    {
        List<TrayIconMenuElement> menu = new();

        // The first two top-level items are visible but disabled, so they serve as informational
        // lines. The second is kept so AppendModeInfo can rewrite its header.
        TrayIconMenuElement toolTip = ConstructElement(_trayIconParams.ToolTipText, true, false);
        TrayIconMenuElement versionToolTip =
            ConstructElement(_trayIconParams.TextOfButtonVersion, true, false);
        _versionToolTipElement = versionToolTip;

        TrayIconMenuElement settings = ConstructElement(_trayIconParams.ToolTipSettingsText);
        // Starts disabled with placeholder text until UpdateSwitchLogLevelMenuItem runs after the
        // services are resolved.
        _logMenuElement = ConstructElement("Идет включение логирования...", true, false, false,
            ReactiveCommand.Create(HandleSwitchLogLevel));

        settings.Children = new List<TrayIconMenuElement>
        {
            #region proxy + workplacction actions

            ConstructElement(_trayIconParams.ToolTipSetupProxyServer, _swEnabled, true,
                false, ReactiveCommand.Create(HandleSetupProxyServer)),
            ConstructElement(_trayIconParams.ToolTipSetupWorkplace, _swEnabled, true,
                false, ReactiveCommand.Create(HandleSetupWorkplace))

            #endregion
        };

        #region separator after proxy

        // A separator is an element with a null header and isSeparator set. It is added only when
        // _swEnabled is true, as is the one after the certificate item.
        if (_swEnabled) settings.Children.Add(ConstructElement(null, true, true, true));

        #endregion
        settings.Children.Add(_logMenuElement);
        
        settings.Children.Add(ConstructElement(_trayIconParams.ToolTipSwitchProtocolText,
            _isSwitchProtocolEnabled, true, false, ReactiveCommand.Create(HandleSwitchProtocol)));
        settings.Children.Add(ConstructElement(_trayIconParams.ToolTipInstallCertText, _isInstallCertEnabled, true, false,
            ReactiveCommand.Create(HandleInstallCertClick)));
        #region separator after cert

        if (_swEnabled) settings.Children.Add(ConstructElement(null, true, true, true));

        #endregion

        #region OS

        settings.Children.Add(ConstructElement(_trayIconParams.ToolTipAutoImportFilesInOnlineSprinter, _swEnabled,
            true, false, ReactiveCommand.Create(HandleOSAutoImport),
            "/Assets/OnlineSprinter_ava.png"));

        #endregion

        #region auto sign

        settings.Children.Add(ConstructElement(_trayIconParams.ToolTipAutoSignDocs, _asEnabled, true,
            false, ReactiveCommand.Create(HandleAutoSign), "/Assets/AutoSign_ava.png"));

        #endregion

        // The top-level order is the tooltip, version, settings, help, test windows and exit.
        menu.Add(toolTip);
        menu.Add(versionToolTip);
        menu.Add(settings);

        TrayIconMenuElement help = ConstructElement(_trayIconParams.ToolTipHelpText);

        // Kept in a field so HandleCreateSvcDataArchClick can change its header and enabled state
        // while the archive is prepared.
        TrayIconMenuElement createSvcDataArch = ConstructElement(_trayIconParams.ToolTipPrepareArchiveWithServiceData, command: ReactiveCommand.Create(HandleCreateSvcDataArchClick));
        _createSvcDataElement = createSvcDataArch;
        help.Children = new List<TrayIconMenuElement>
        {
            #region logging

            ConstructElement(_trayIconParams.ToolTipOpenLogsDirectory, true, true, false,
                ReactiveCommand.Create(OpenLogsDir)),
            createSvcDataArch,
            ConstructElement(_trayIconParams.ToolTipSendServiceData, _swEnabled, true, false, ReactiveCommand.Create(SendServiceData), iconPath: "/Assets/Transparent.png")
            #endregion
        };

        menu.Add(help);

        // The test windows item is visible only when the console argument enables it. Exit is
        // always added last.
        bool areTestWindowsUsed = ConsoleArgs.EnableTestWindows;
        menu.Add(ConstructElement(_trayIconParams.ToolTipTestWindows, areTestWindowsUsed, true, command: ReactiveCommand.Create(OpenTestWindows)));
        menu.Add(ConstructElement(_trayIconParams.ToolTipExit, command: ReactiveCommand.Create(CloseApp)));

        return menu;
    }

    /// <summary>
    /// With the defaults, the result is a visible, enabled, non-separator item with no command and
    /// no icon. Callers override the defaults by position or by name.
    /// </summary>
    private TrayIconMenuElement ConstructElement(string? toolTip = null,
        bool isVisible = true, bool isEnabled = true, bool isSeparator = false,
        ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>? command = null, string? iconPath = null)
    {
        return new TrayIconMenuElement
        {
            Header = toolTip,
            IsEnabled = isEnabled,
            IsVisible = isVisible,
            IsSeparator = isSeparator,
            OnClick = command,
            IconPath = iconPath
        };
    }
    
    private void OpenTestWindows()
    {
        _trayActions?.TestWindows();
    }
}
