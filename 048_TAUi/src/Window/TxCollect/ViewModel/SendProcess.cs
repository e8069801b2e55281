/*
 * Modal progress window that runs service data collection and then picks the window that follows
 * it. StartLoadingAsync runs IServiceDataCollector.Collect on a worker thread, using a token from
 * a fresh CancellationTokenSource. The primary button's CancelSend cancels that same source.
 * Afterwards the method shows SuccessSent with the returned number, ProxyServerSettingsError on a
 * ProxyException, or a network-problem message box on any other failure. A cancellation that this
 * window requested is only logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using TA.Services.Interfaces.TxCollect;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces;
using TA.Ui.Platform.Win;
using TA.Ui.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;
using TA.Ui.Window.TxCollect.View;
using TxCollector.Desktop.Abstractions.Exceptions.Http;

namespace TA.Ui.Window.TxCollect.ViewModel
{
    public class SendProcess : BaseMessageWindow
    {
        private readonly IUiOperation _uiOperation;
        private readonly IServiceDataCollector _serviceDataCollector;
        private readonly ISwExplorer _swExplorer;
        private readonly bool _collectOldLogs;
        /// <summary>
        /// Set only while StartLoadingAsync is running. Before it starts and after it ends the
        /// field is null, so CancelSend then does nothing.
        /// </summary>
        private CancellationTokenSource? _cts;

        public override string ContentTitle => "Данные отправляются...";
        public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.Loader;

        public SendProcess(IUiOperation uiOperation, IServiceDataCollector serviceDataCollector, ISwExplorer swExplorer, bool collectOldLogs)
        {
            _uiOperation = uiOperation;
            _serviceDataCollector = serviceDataCollector;
            _swExplorer = swExplorer;
            _collectOldLogs = collectOldLogs;

            PrimaryButtonContent = "Отменить";
            PrimaryButtonCommand = ReactiveCommand.Create(CancelSend);
        }

        
        public async Task StartLoadingAsync()
        {
            try
            {
                _cts = new CancellationTokenSource();
                string diagNumber;

                try
                {
                    // The same token goes both to Collect and to Task.Run, so a cancel that comes
                    // before the task starts also ends the await with OperationCanceledException.
                    diagNumber = await Task.Run(() => _serviceDataCollector.Collect(_collectOldLogs, _cts.Token), _cts.Token);
                }
                finally
                {
                    // Runs whether Collect returns or throws, so this progress window is closed
                    // before any follow-up window or message box appears.
                    OnClosingRequest();
                }
                

                LoggerHelper.LogInfo("Открываем окно успешного завершения отправки данных");
                await _uiOperation.ShowWindowWrapper(async () =>
                {
                    var window = new View.SuccessSent()
                    {
                        DataContext = new ViewModel.SuccessSent(diagNumber)
                    };

                    window.AddCloseEvent();
                    await window.ShowDialog();
                });
            }
            catch (OperationCanceledException) when (_cts is { Token.IsCancellationRequested: true })
            {
                LoggerHelper.LogInfo("Операция сбора служебных данных отменена");
            }
            catch (ProxyException e)
            {
                LoggerHelper.LogErrorOfWork(e, "Ошибка неудачной работы с прокси при отправке служебных данных");
                LoggerHelper.LogInfo("Открываем окно ошибки настройки прокси-сервера");
                
                
                await _uiOperation.ShowWindowWrapper(async () =>
                {
                    var window = new View.ProxyServerSettingsError()
                    {
                        DataContext = new ViewModel.ProxyServerSettingsError(_swExplorer)
                    };

                    window.AddCloseEvent();
                    await window.ShowDialog();
                });
            }
            catch (Exception e)
            {
                LoggerHelper.LogErrorOfWork(e, "Ошибка при отправке служебных данных");
                
                LoggerHelper.LogInfo("Открываем окно ошибки сетевых проблем");
                await MessageBoxSupport.ShowOkInformationMessage("Сетевые проблемы при отправке данных", "Не можем отправить данные из-за сетевых проблем. Пожалуйста, повторите попытку позже.");
            }
            finally
            {
                // Disposing and clearing the source in finally covers every exit path, so a later
                // CancelSend sees null instead of a disposed source.
                _cts?.Dispose();
                _cts = null;
            }
        }
        

        public void CancelSend()
        {
            LoggerHelper.LogInfo("Отменяем процесс отправки данных");
            
            _cts?.Cancel();
        }
        

        protected override void OnClosingRequest()
        {
            LoggerHelper.LogInfo("Закрываем окно процесса отправки данных");
            
            base.OnClosingRequest();
        }
    }
}
