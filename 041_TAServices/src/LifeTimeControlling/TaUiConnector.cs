/*
 * Links restart events to the tray: the start of a restart hides the tray icon and a failed
 * restart shows it again, with each change run inside IUiOperation.ShowWindowWrapper.
 */
using System.Threading.Tasks;
using TA.Services.Interfaces.LifeTimeControlling;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;

namespace TA.Services.LifeTimeControlling
{
    public class TaUiConnector : IUiConnector
    {
        private readonly ITrayAccessor _trayAccessor;
        private readonly IUiOperation _uiOperation;

        public TaUiConnector(ITrayAccessor trayAccessor, IUiOperation uiOperation)
        {
            _trayAccessor = trayAccessor;
            _uiOperation = uiOperation;
        }

        public void OnStartRestartOperation()
        {
            // GetAwaiter().GetResult() blocks until the wrapper's task ends, so the icon has
            // changed before the restart goes on. An exception surfaces directly rather than
            // wrapped in an AggregateException.
            _uiOperation.ShowWindowWrapper(() =>
            {
                _trayAccessor.TurnOffTrayIcon();

                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }

        public void OnExceptionWhenRestart()
        {
            _uiOperation.ShowWindowWrapper(() =>
            {
                _trayAccessor.TurnOnTrayIcon();

                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }
    }
}
