/*
 * Asks the connected client for a PIN over a WebSocket. AddHandler must be called first to set the
 * socket. TryGetPasswordFromUser then blocks on an async exchange: it sends the attempt counters
 * and maximum length as camelCase JSON, reads one reply and returns its PIN. A null reply, or a
 * reply flagged as cancelled, raises PasswordProcessingException. On cancel, a notice is sent back
 * to the client before the exception is thrown.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.PinClient.ClientPinInput;
using Processor.Interfaces.Exceptions;
using System.Threading.Tasks;
using Transport.Interfaces;
using Transport.Interfaces.DTO;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.Enums;

namespace Processor.Support;

public class ClientPasswordHandler : IPasswordHandler
{
    private readonly ILogger<ClientPasswordHandler> _logger;
    private readonly IJsonToStreamOperations _jsonToStreamOperations;
    private IWebSocketHandler _socketHandler;

    public ClientPasswordHandler(ILogger<ClientPasswordHandler> logger, IJsonToStreamOperations jsonToStreamOperations)
    {
        _logger = logger;
        _jsonToStreamOperations = jsonToStreamOperations;
    }

    public ProcessingType ProcessingType => ProcessingType.Normal;

    public ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput)
    {
        // GetAwaiter().GetResult() blocks the calling thread until the exchange finishes. It
        // rethrows the original exception rather than an AggregateException.
        return PerformGetPasswordFromUser(tokenType, pinMaxLength, inputTryLeft, maxTryCount, wrongLastInput).GetAwaiter().GetResult();
    }

    public void AddHandler(IWebSocketHandler handler)
    {
        _socketHandler = handler;
    }

    private async Task<ResultOfInputPin> PerformGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput)
    {
        _logger.LogInformation($"Запрос на пароль с параметрами [tokenType:{tokenType}] [pinMaxLength:{pinMaxLength}]");

        // tokenType is only logged; the client receives just the counters, the maximum length and
        // the wrong-input flag.
        var inputDto = new InputDto
        {
            InputTryLeft = inputTryLeft,
            MaxPinLen = pinMaxLength,
            MaxTryCount = maxTryCount,
            WrongLastInput = wrongLastInput
        };

        // The request is sent before the receive, and the next message read from the socket is
        // taken as the answer to it.
        await _socketHandler.SendMessage(await _jsonToStreamOperations.SerializeObject(inputDto, JsonPropertyNamingPolicyTx.CamelCase));

        var pinRes = await _jsonToStreamOperations.DeserializeObject<OutputDto>(await _socketHandler.ReceiveMessage());

        if (pinRes == null)
        {
            throw new PasswordProcessingException("Неожиданный ответ от клиента на запрос пина.");
        }

        if (pinRes.UserCancelled)
        {
            await _socketHandler.SendMessage(await _jsonToStreamOperations.SerializeObject(new OperationCancelledDto { Response = "Пользователь отменил операцию." }, JsonPropertyNamingPolicyTx.CamelCase));

            throw new PasswordProcessingException($"Пользователь отменил ввод пина на клиентской стороне."); ;
        }

        // The result is always marked successful here, because every failure path leaves by
        // exception.
        return new ResultOfInputPin(true, pinRes.PinResponse);
    }
}
