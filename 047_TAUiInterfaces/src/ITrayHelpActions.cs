/*
 * Help actions: open the logs folder, archive service data with a callback, send service data.
 */
using System;

namespace TA.Ui.Interfaces;

public interface ITrayHelpActions
{
    void OpenLogsDirectory();

    void PrepareArchiveWithServiceData(Action callback);

    void SendServiceData();
}
