/*
 * Serves as the transport-side password handler for UI processing by forwarding each request
 * unchanged to the platform UI handler given to the constructor. Requests fail with an exception
 * when no platform handler was supplied.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Transport.Interfaces;
using Transport.Interfaces.DTO;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;

namespace TA.Ui.Window.Token
{
    public class PasswordUiHandler : IPasswordHandler
    {
        private readonly ILogger<PasswordUiHandler> _logger;
        private readonly TA.Ui.Interfaces.IPasswordInputHandlerUi _platformHandler;

        public PasswordUiHandler(ILogger<PasswordUiHandler> logger, TA.Ui.Interfaces.IPasswordInputHandlerUi platformHandler)
        {
            _platformHandler = platformHandler;
            _logger = logger;
        }

        public ProcessingType ProcessingType => ProcessingType.Ui;

        public ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput)
        {
            // A missing platform handler is logged together with the operating system description,
            // so the log shows which platform lacked a UI implementation.
            if (_platformHandler == null)
            {
                var osDescription = RuntimeInformation.OSDescription;
                const string messageBegin = "Не найден целевой UI обработчик для платформы";
                var message = $"{messageBegin} {osDescription}";
                _logger.LogCritical(message);
                throw new Exception(message);
            }

            return _platformHandler.TryGetPasswordFromUser(tokenType, pinMaxLength, inputTryLeft, maxTryCount, wrongLastInput);
        }

        /// <summary>
        /// Registering WebSocket handlers is not part of this handler's role; every call throws
        /// NotSupportedException.
        /// </summary>
        public void AddHandler(IWebSocketHandler handler)
        {
            throw new NotSupportedException();
        }
    }
}
