/*
 * Tray help menu actions: opening the agent log folder, building a service-data archive in a
 * folder the user picks, and opening a window for sending service data. All services are resolved
 * once in the constructor and kept in fields. The archive flow loops, and each pass ends in one of
 * three virtual dialog handlers whose boolean result decides whether to ask for a directory again.
 * Derived platform classes can override those handlers to change the dialogs while keeping the
 * retry loop.
 */
using System;
using System.Threading.Tasks;
using Helpers;
using Helpers.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.LoggingProvider;
using TA.Services.Interfaces.Support;
using TA.Services.Interfaces.TxCollect;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Exceptions;
using TA.Ui.Support;
using Telbenix.SystemData.Abstractions;

namespace TA.Ui.Platform.Base;

public abstract class TrayHelpActions : ITrayHelpActions
{
    protected readonly ILogger<TrayHelpActions> Logger;
    protected readonly IUiOperation UiOperation;
    /// <summary>
    /// Two collectors share a simple name from different namespaces: this one only supplies OS
    /// details for the log, while DataCollector below builds the archive.
    /// </summary>
    protected readonly IDataCollector SystemDataCollector;
    protected readonly TA.Services.Interfaces.DataCollect.IDataCollector DataCollector;
    protected readonly IFileSystemAssistant FileSystemAssistant;
    protected readonly IVersionsAssistant VersionsAssistant;
    private readonly IAgentLogProvider _agentLogProvider;
    protected readonly IServiceDataCollector ServiceDataCollector;
    protected readonly ISwExplorer SwExplorer;

    /// <summary>
    /// Each GetRequiredService call throws if the service is not registered, so construction fails
    /// at once instead of failing later inside a tray action.
    /// </summary>
    protected TrayHelpActions(IServiceProvider serviceProvider)
    {
        Logger = serviceProvider.GetRequiredService<ILogger<TrayHelpActions>>();
        UiOperation = serviceProvider.GetRequiredService<IUiOperation>();
        SystemDataCollector = serviceProvider.GetRequiredService<IDataCollector>();
        DataCollector = serviceProvider.GetRequiredService<TA.Services.Interfaces.DataCollect.IDataCollector>();
        FileSystemAssistant = serviceProvider.GetRequiredService<IFileSystemAssistant>();
        VersionsAssistant = serviceProvider.GetRequiredService<IVersionsAssistant>();
        _agentLogProvider = serviceProvider.GetRequiredService<IAgentLogProvider>();
        ServiceDataCollector = serviceProvider.GetRequiredService<IServiceDataCollector>();
        SwExplorer = serviceProvider.GetRequiredService<ISwExplorer>();
    }

    public void OpenLogsDirectory()
    {
        // Any exception from writing the OS details, finding the current log directory or opening
        // it is logged and swallowed rather than passed to the caller.
        try
        {
            Logger.LogInformation("Пользователь осуществил нажатие на открытие папки логов");
            Logger.LogInformation($"Информация о системе:{Environment.NewLine}{SystemDataCollector.GetOsData}");
            ExplorerOperator.OpenUrl(_agentLogProvider.GetCurrentLogDir());
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка при попытке открыть папку логов");
        }
    }

    /// <summary>
    /// Repeats until a handler returns false. For example, if the user picks a folder that fails
    /// the write check and then presses the select-directory button, the error dialog returns true
    /// and the loop asks for a folder again; a successful collect returns false and ends it.
    /// </summary>
    public async void PrepareArchiveWithServiceData(Action callback)
    {
        bool needRepeat;
        do
        {
            Logger.LogInformation("Начинаем подготовку архива со служебной информацией");
            try
            {
                Logger.LogInformation("Выбираем директорию для сохранения архива");
                var saveDir = await UiOperation.SelectDirectoryByUser("Выберите директорию для сохранения данных");

                // A null, empty or whitespace result counts as cancelling. The callback runs here
                // because the return skips the callback after the loop.
                if (string.IsNullOrWhiteSpace(saveDir))
                {
                    Logger.LogInformation("Директория не выбрана");
                    callback();
                    return;
                }

                // Any failure of the write check is wrapped in the dedicated exception so the
                // outer catch sends it to the directory dialog and not to the generic error
                // dialog.
                try
                {
                    Logger.LogInformation("Проверяем доступ к выбранной директории. Путь: [" + saveDir + "]");
                    FileSystemAssistant.IsDirectoryWritable(saveDir, true);
                }
                catch (Exception e)
                {
                    throw new UnavailableDirectorySelectionException("Папка недоступна", e);
                }

                var archive = await DataCollector.Collect(saveDir, false);

                Logger.LogInformation("Архив со служебной информацией успешно собран");

                // The base handler shows the archive path and returns false, so a successful
                // collect normally ends the loop.
                needRepeat = await HandleSuccessCollect(archive);
            }
            catch (UnavailableDirectorySelectionException e)
            {
                Logger.LogError(e, "Выбрана недоступная директория");
                needRepeat = await HandleUnavailableDirectorySelectionException();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка при подготовке архива со служебной информацией");
                // Catches every other failure, including failures inside Collect, and repeats only
                // if the user asks for a retry.
                needRepeat = await HandleErrorCollect();
            }
        } while (needRepeat);

        callback();
    }

    public async void SendServiceData()
    {
        Logger.LogInformation("Пользователь осуществил нажатие на кнопку сбора служебных данных");


        Logger.LogInformation("Определяем наличие логов в старых версиях");
        // The window opened depends only on whether logs from older versions exist. Both windows
        // get the same UI operation, service collector and explorer.
        var existOldLogs = VersionsAssistant.ExistsOldLogs();

        if (existOldLogs)
        {
            Logger.LogInformation("Найдены логи для старых версий. Открываем окно выбора данных для отправки");
            await UiOperation.ShowWindowWrapper(async () =>
            {
                // Window selection of which data to send, shown when older logs are present.
                var wnd = new TA.Ui.Window.TxCollect.View.SelectDataToSend
                {
                    DataContext = new TA.Ui.Window.TxCollect.ViewModel.SelectDataToSend(UiOperation, ServiceDataCollector, SwExplorer)
                };
                wnd.AddCloseEvent();
                await wnd.ShowDialog();
            });
        }
        else
        {
            Logger.LogInformation("Не удалось найти логи для старых версий. Открываем окно процесса отправки данных");
            await UiOperation.ShowWindowWrapper(async () =>
            {
                // Send-progress window, opened directly when no older logs are found.
                var wnd = new TA.Ui.Window.TxCollect.View.SendProcess
                {
                    DataContext = new TA.Ui.Window.TxCollect.ViewModel.SendProcess(UiOperation, ServiceDataCollector, SwExplorer,false)
                };
                wnd.AddCloseEvent();
                await wnd.ShowDialog();
            });
        }
    }

    #region Virtual methods

    /// <summary>
    /// Returns false so the archive loop stops after the success dialog is closed.
    /// </summary>
    protected virtual async Task<bool> HandleSuccessCollect(string archivePath)
    {
        var wnd = new TA.Ui.Window.DataCollect.View.SuccessCollect { DataContext = new TA.Ui.Window.DataCollect.ViewModel.SuccessCollect(archivePath) };
        wnd.AddCloseEvent();
        await wnd.ShowDialog();

        return false;
    }

    /// <summary>
    /// Returns the dialog's select-directory flag, which restarts the loop at the folder prompt.
    /// Closing the dialog any other way leaves the flag unset and ends the loop.
    /// </summary>
    protected virtual async Task<bool> HandleUnavailableDirectorySelectionException()
    {
        var unavailableDirSelectionErrorContext = new TA.Ui.Window.DataCollect.ViewModel.UnavailableDirectorySelectionError();
        var wnd = new TA.Ui.Window.DataCollect.View.UnavailableDirectorySelectionError { DataContext = unavailableDirSelectionErrorContext };
        wnd.AddCloseEvent();
        await wnd.ShowDialog();

        return unavailableDirSelectionErrorContext.IsSelectDirBtnClicked;
    }

    protected virtual async Task<bool> HandleErrorCollect()
    {
        var errorCollectContext = new TA.Ui.Window.DataCollect.ViewModel.ErrorCollect();
        var wnd = new TA.Ui.Window.DataCollect.View.ErrorCollect { DataContext = errorCollectContext };
        wnd.AddCloseEvent();
        await wnd.ShowDialog();

        // The log folder opens before returning, so a user can both open logs and retry from the
        // same dialog.
        if (errorCollectContext.IsOpenLogsDirBtnClicked) OpenLogsDirectory();

        // True only when retry was pressed, which runs the whole collect loop again from the
        // folder prompt.
        return errorCollectContext.IsRetryBtnClicked;
    }

    #endregion
}
