/*
 * Success window that shows the diagnostic number returned by the send and lets the user copy it;
 * the primary button just closes the window.
 */
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using ReactiveUI;
using TA.Ui.Common.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.TxCollect.ViewModel
{
    public class SuccessSent : BaseMessageWindow
    {
        public SuccessSent(string diagNumber)
        {
            DiagNumber = diagNumber;
            
            ClickCopyDiagNumberBtn = ReactiveCommand.CreateFromTask(CopyDiagNumberToClipboardCommand);
            PrimaryButtonContent = "Ок";
            // Binding the command to OnClosingRequest sends the close through the override, so it
            // is logged before the base handling runs.
            PrimaryButtonCommand = ReactiveCommand.Create(OnClosingRequest);
        }
        

        public string DiagNumber { get; private set; }
        public ReactiveCommand<Unit, Unit> ClickCopyDiagNumberBtn { get; }
        
        public override string ContentTitle => "Служебные данные отправлены";
        public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.Success;
        
        
        /// <summary>
        /// Needs a classic desktop lifetime to find a window; otherwise it returns without copying.
        /// It uses the first active window and falls back to MainWindow, and skips copying when
        /// both are null. Success is logged only after SetTextAsync completes.
        /// </summary>
        public async Task CopyDiagNumberToClipboardCommand()
        {
            LoggerHelper.LogInfo("Копируем номер диагностики в буфер обмена");
            
            if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
                return;

            var window = lifetime.Windows.FirstOrDefault(w => w.IsActive) ?? lifetime.MainWindow;
            if (window != null)
            {
                await window.Clipboard!.SetTextAsync(DiagNumber);
                
                LoggerHelper.LogInfo("Номер диагностики успешно скопирован в буфер обмена");
            }
        }

        protected override void OnClosingRequest()
        {
            LoggerHelper.LogInfo("Закрываем окно успешной отправки служебных данных");
            
            base.OnClosingRequest();
        }
    }
}
