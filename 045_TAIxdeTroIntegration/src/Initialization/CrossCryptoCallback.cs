/*
 * Answers the crypto library's callbacks for PIN entry and container names by handing them to
 * injected handlers. PIN requests go to the UI password handler until
 * SwitchBehaviourToClientHandling redirects them to the client handler. That choice is kept in a
 * mutable field that every later request uses. Handler failures become a result with InputSuccess
 * false and are not passed on to the library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.Exceptions;
using TA.Ui.Interfaces.ContainerNameRequest;
using Transport.Interfaces;
using Transport.Interfaces.Enums;
using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Integration.Initialization;

/// <inheritdoc />
public class CrossCryptoCallback : TA.IxdeTro.Abstractions.ICrossCryptoCallback
{
    private readonly ILogger<CrossCryptoCallback> _logger;
    private readonly IPasswordHandler _clientPasswordHandler;
    private readonly IPasswordHandler _uiPasswordHandler;
    private readonly IContainerNameHandler _containerNameHandler;
    private IPasswordHandler _currentPasswordHandler;

    public CrossCryptoCallback(
        ILogger<CrossCryptoCallback> logger,
        IEnumerable<IPasswordHandler> passwordHandlers,
        IContainerNameHandler containerNameHandler)
        : base()
    {
        _logger = logger;
        _containerNameHandler = containerNameHandler;
        var passwordHandlerList = passwordHandlers.ToList();
        // Single requires exactly one handler of each processing type; having none or several
        // throws here, during construction.
        _clientPasswordHandler = passwordHandlerList.Single(h => h.ProcessingType == ProcessingType.StandardLowerFrontEnd);
        _uiPasswordHandler = passwordHandlerList.Single(h => h.ProcessingType == ProcessingType.StandardUi);
        // UI handling is the starting behaviour. This class only offers a switch toward client
        // handling, not back.
        _currentPasswordHandler = _uiPasswordHandler;

        // Exposes the private method as the delegate the library invokes.
        OnPinCodeRequest = OnPinRequestCallback;
    }

    /// <inheritdoc />
    public Func<RequestParams, RequestResult> OnPinCodeRequest { get; }

    /// <inheritdoc />
    public void SwitchBehaviourToClientHandling()
    {
        _currentPasswordHandler = _clientPasswordHandler;
    }

    /// <inheritdoc />
    public string EnquireContainerName(string previousContainerName)
    {
        return _containerNameHandler.ReceiveContainerName(previousContainerName);
    }

    /// <summary>
    /// Обработчик запроса пин кода, который вызывается библиотекой
    /// </summary>
    /// <param name="req">Параметры запроса от библиотеки</param>
    /// <returns>Пин код и флаг было ли нажатие кнопки OK</returns>
    private RequestResult OnPinRequestCallback(RequestParams req)
    {
        if (_clientPasswordHandler == null || _uiPasswordHandler == null)
        {
            _logger.LogCritical("Не заданы провайдеры по резолву пароля!");
            return new RequestResult();
        }

        try
        {
            var tokenType = GetTokenType(req.Type);
            // The token type is passed as the name from GetTokenType, and the try counters are
            // cast to int.
            var result = _currentPasswordHandler.TryGetPasswordFromUser(tokenType, req.MaxPinLen, (int)req.InputTryLeft,
                (int)req.MaxTryCount, req.WrongLastInput);
            return new RequestResult() { InputSuccess = result.SuccessButtonClick, PinCode = result.ResultPassword };
        }
        catch(PasswordProcessingException e)
        {
            // An expected password-processing failure is logged at Information level and any other
            // exception at Error. Both return InputSuccess false with the exception message placed
            // in PinCode.
            _logger.LogInformation(e, e.Message);
            return new RequestResult() { InputSuccess = false, PinCode = e.Message };
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message);
            return new RequestResult() { InputSuccess = false, PinCode = e.Message };
        }
    }

    private string GetTokenType(TokenType reqType)
    {
        switch (reqType)
        {
            case TokenType.RuToken:
                return "Rutoken";
            case TokenType.JaCarta:
                return "JaCarta";
            // Token types other than RuToken and JaCarta map to an empty string.
            default:
                return string.Empty;
        }
    }
}
