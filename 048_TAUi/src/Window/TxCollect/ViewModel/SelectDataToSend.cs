/*
 * Message window that asks which service data to send and then starts sending. Its primary button
 * runs Send, which closes this window and opens a modal SendProcess dialog. That dialog gets the
 * same three services and the NeedSendOldLogs choice. This window is always closed before the next
 * one is shown.
 */
using System.Threading.Tasks;
using ReactiveUI;
using TA.Services.Interfaces.TxCollect;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces;
using TA.Ui.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;
using TA.Ui.Window.TxCollect.View;

namespace TA.Ui.Window.TxCollect.ViewModel
{
    public class SelectDataToSend : BaseMessageWindow
    {
        private readonly IUiOperation _uiOperation;
        private readonly IServiceDataCollector _serviceDataCollector;
        private readonly ISwExplorer _swExplorer;

        public SelectDataToSend(IUiOperation uiOperation, IServiceDataCollector serviceDataCollector, ISwExplorer swExplorer)
        {
            _uiOperation = uiOperation;
            _serviceDataCollector = serviceDataCollector;
            _swExplorer = swExplorer;

            PrimaryButtonContent = "Отправить";
            PrimaryButtonCommand = ReactiveCommand.CreateFromTask(Send);
        }

        /// <summary>
        /// Read only once, when Send builds the SendProcess view model, so later changes do not
        /// reach a send that has already started.
        /// </summary>
        public bool NeedSendOldLogs { get; set; }
        public override string ContentTitle => "Выбор данных для отправки";
        public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.Question;

        public async Task Send()
        {
            // Closing first means the selection window is already gone while the progress dialog
            // is shown modally.
            OnClosingRequest();

            LoggerHelper.LogInfo("Открываем окно процесса отправки данных");
            await _uiOperation.ShowWindowWrapper(async () =>
            {
                var window = new View.SendProcess()
                {
                    DataContext = new ViewModel.SendProcess(_uiOperation, _serviceDataCollector, _swExplorer,
                        NeedSendOldLogs)
                };

                window.AddCloseEvent();
                await window.ShowDialog();
            });
        }

        protected override void OnClosingRequest()
        {
            LoggerHelper.LogInfo("Закрываем окно выбора данных для отправки");
            
            base.OnClosingRequest();
        }
    }
}
