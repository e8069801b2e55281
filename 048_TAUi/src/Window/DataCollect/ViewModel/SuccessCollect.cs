/*
 * Success window shown after data collection that displays the archive path and can open it in the
 * system file explorer.
 */
using System;
using ReactiveUI;
using TA.Ui.Common.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.DataCollect.ViewModel;

public class SuccessCollect : BaseMessageWindow
{
    public SuccessCollect(string archivePath)
    {
        // Kept for both the display and the explorer call.
        ArchivePath = archivePath;
        PrimaryButtonContent = "Посмотреть";
        PrimaryButtonCommand = ReactiveCommand.Create(OpenDirBtnClickCommand);
    }

    public string ArchivePath { get; }

    public override string ContentTitle => "Архив со служебными данными готов";
    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.Success;

    public void OpenDirBtnClickCommand()
    {
        // A failure to open the explorer is only logged, and the window closes either way.
        try
        {
            Helpers.ExplorerOperator.OpenDefaultFileExplorer(ArchivePath);
        }
        catch(Exception exception)
        {
            LoggerHelper.LogErrorOfWork(exception, "Ошибка при открытии директории с собранной информацией");
        }

        OnClosingRequest();
    }
}
