/*
 * Error window shown when sending fails because of the proxy. Its primary button goes through
 * ISwExplorer to open the proxy setup and then closes the window.
 */
using ReactiveUI;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Common.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.TxCollect.ViewModel
{
    public class ProxyServerSettingsError : BaseMessageWindow
    {
        private readonly ISwExplorer _swExplorer;
        public ProxyServerSettingsError(ISwExplorer swExplorer)
        {
            _swExplorer = swExplorer;
            
            PrimaryButtonContent = "Настроить";
            PrimaryButtonCommand = ReactiveCommand.Create(OpenSettings);
        }

        public override string ContentTitle => "Ошибка из-за настроек\nпрокси-сервера";
        public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;


        /// <summary>
        /// Calls _swExplorer before asking to close, so the window closes only after that call
        /// returns; if the call throws, the window stays open.
        /// </summary>
        public void OpenSettings()
        {
           
            _swExplorer.OpenSetupProxyServerUrlError();
            OnClosingRequest();
            
        }
        
        protected override void OnClosingRequest()
        {
            LoggerHelper.LogInfo("Закрываем окно ошибки настройки прокси-сервера");
            
            base.OnClosingRequest();
        }
    }
}
