/*
 * Asks the user for a token password through Avalonia dialogs and hands the outcome back
 * synchronously. TryGetPasswordFromUser rejects a token that reports zero for both counters, then
 * runs the rest on the UI thread. A locked token gets an informational dialog followed by an
 * exception. Otherwise the password dialog is shown, and its view model is read once it closes.
 * The helper methods only build prompt texts and windows.
 */
using Avalonia.Threading;
using System;
using TA.Ui.Interfaces;
using Microsoft.Extensions.Logging;
using Transport.Interfaces.DTO;
using TA.Ui.Window.Token.ViewModel;
using TA.Ui.Support;
using TA.Ui.Window.Common.View;
using System.Threading.Tasks;

namespace TA.Ui.Window.Token;

public class PasswordInputHandler : IPasswordInputHandlerUi
{
    private readonly ILogger<PasswordInputHandler> _logger;

    public PasswordInputHandler(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<PasswordInputHandler>();
    }


    public ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput)
    {
        _logger.LogInformation($"Запрос на пароль с параметрами [tokenType:{tokenType}]" +
                               $" [pinMaxLength:{pinMaxLength}] [inputTryLeft:{inputTryLeft}]" +
                               $" [maxTryCount:{maxTryCount}] [wrongLastInput:{wrongLastInput}]");

        // Both counters at zero means the token supplied no retry information, so the request
        // fails before any window is created.
        if (inputTryLeft == 0 && maxTryCount == 0)
        {
            const string message = "Не удалось получить информацию от токена. inputTryLeft и maxTryCount пустые";
             _logger.LogCritical(message);
            throw new Exception(message);
        }

        // The dialog work is marshalled to the UI thread and the calling thread blocks until the
        // dialog closes; an exception thrown inside the lambda surfaces here through GetResult.
        var result = Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // No attempts left while a maximum is known means the token is locked: the user sees
            // the notice first, then the exception ends the request.
            if (inputTryLeft == 0 && maxTryCount != 0)
            {
                await ShowTokenLockedWindow();
                const string message = "Ничего не получено, так как токен заблокирован.";
                _logger.LogWarning(message);
                throw new Exception(message);
            }

            var inputTryLeftMessage = InputTryLeftMessage(inputTryLeft);
            var passwordRequest = AskForPassword(tokenType);

            // Создаём, показываем и ждём
             return await ShowInputPasswordWindow(passwordRequest, inputTryLeftMessage, pinMaxLength, wrongLastInput);
        }).GetAwaiter().GetResult();

        return result;
    }

    private string InputTryLeftMessage(int countOfLeftInput)
    {
        var countOfLeftTryMessage = countOfLeftInput.GenerateWordTry();
        return $"Осталось: {countOfLeftInput} {countOfLeftTryMessage}";
    }

    private string AskForPassword(string tokenType)
    {
        return $"Введите пароль токена {tokenType}. Требуется для выполнения криптоопераций";
    }

    private async  Task ShowTokenLockedWindow()
    {
        var infoWindow= new Instruction { DataContext = new TokenLocked() };
        infoWindow.AddCloseEvent();
        await  infoWindow.ShowDialog();
    }

    /// <summary>
    /// showInputTryLeft receives wrongLastInput from the caller, so the remaining-attempts text is
    /// shown only after a failed entry.
    /// </summary>
    private async  Task<ResultOfInputPin> ShowInputPasswordWindow(string supportText, string inputTryLeft, uint maxPinLength,
        bool showInputTryLeft)
    {
        var viewModel = new PasswordInput
        {
            MaxPasswordLength = (int)maxPinLength,
            SupportText = supportText,
            InputTryLeftText = inputTryLeft,
            ShowInputTryLeft = showInputTryLeft,
        };

        var instructionWindow = new View.PasswordInput
        {
            DataContext = viewModel
        };

        instructionWindow.AddCloseEvent();
        await instructionWindow.ShowDialog();

        // Both values are read only after ShowDialog completes, so they reflect what the user did
        // before closing the window.
        return new ResultOfInputPin(viewModel.UserSuccessButtonPress, viewModel.ResultPassword);
    }
}
