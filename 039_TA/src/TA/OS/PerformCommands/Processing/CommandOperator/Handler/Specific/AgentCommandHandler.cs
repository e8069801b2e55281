/*
 * Runs one whitelisted cryptographic command through a processor handler found by name and turns
 * its result into an ICommandObject. ExecuteCommand checks the name against AgentAvailableMethods
 * and fetches the handler info from IProcessorSupport. Invoke then calls the handler's main method
 * by reflection and awaits its task, and the raw result goes to the response serializer.
 * Cancellation passes through unchanged, while other failures inside the try are logged and
 * wrapped in CryptoOperationException, which carries the package chain id and the package id.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Exceptions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Models;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator.Handler;
using TA.OS.PerformCommands.Constants;

namespace TA.OS.PerformCommands.Processing.CommandOperator.Handler.Specific
{
    public class AgentCommandHandler : IAgentCommandHandler
    {
        private readonly ILogger<AgentCommandHandler> _logger;
        private readonly IAgentResponseSerializer _responseSerializer;
        private readonly IProcessorSupport _processorSupport;

        public AgentCommandHandler(ILogger<AgentCommandHandler> logger,
            IAgentResponseSerializer responseSerializer,
            IProcessorSupport processorSupport)
        {
            _logger = logger;
            _responseSerializer = responseSerializer;
            _processorSupport = processorSupport;
        }

        #region Interface Impl.
        public string HandlerType => HandlerTypeName.Agent;

        public async Task<ICommandObject> ExecuteCommand(string commandName, object? message, Guid packageChainId, Guid packageId, bool operateLikeBase64)
        {
            // Checked outside the try, so an unsupported name surfaces as a plain
            // InvalidOperationException, not as a CryptoOperationException.
            if (!AgentAvailableMethods.MethodsNames.Contains(commandName))
            {
                throw new InvalidOperationException($"Не поддерживаемый метод {commandName} для вызова в рамках пакета команд.");
            }

            _logger.LogTrace("Вызываем метод {commandName} через криптографию посредством Агента.", commandName);

            try
            {
                var handler = _processorSupport.GetProcessorHandler(commandName);

                // CancellationToken.None is passed, so a cancellation can only start inside the
                // handler itself.
                var processingResponse = await Invoke(message, handler, commandName, CancellationToken.None, operateLikeBase64);

                return _responseSerializer.SerializeResponse(processingResponse);
            }
            catch (OperationCanceledException)
            {
                _logger.LogError("Операция отменена.");
                throw;
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException is OperationCanceledException inner)
                {
                    _logger.LogError("Операция отменена.");
                    throw inner;
                }
                
                // Any other TargetInvocationException is rethrown as is; the sibling catch below
                // does not see it, so it is neither logged nor wrapped in
                // CryptoOperationException.
                throw;
            }
            catch (Exception ex)
            {
                // Reached by serializer failures, by the InvalidOperationException or
                // NotSupportedException thrown in Invoke, and by exceptions rethrown when the
                // handler's task is awaited.
                var errorMessage = $"Ошибка при обработке метода [{commandName}].";
                _logger.LogError(ex, errorMessage);
                
                throw new CryptoOperationException(errorMessage, packageChainId, packageId, ex);
            }
        }
        #endregion
        
        #region Helpers
        private async Task<object> Invoke(object? input, IProcessorHandlerInfo concreteHandlerInfo,
            string methodName, CancellationToken cancellationToken, bool operateLikeBase64)
        {
            var processorInputType = concreteHandlerInfo.InputType;
            
            // The runtime type must equal InputType exactly, so an instance of a subclass is
            // rejected.
            if (input.GetType() != processorInputType)
            {
                throw new InvalidOperationException($"Для обработки метода [{methodName}] ожидался тип [{processorInputType.Name}] однако получен [{input.GetType().Name}]");
            }

            // The handler's main method receives the input and an AdditionalRequestParams carrying
            // the token and the base64 flag; the object it returns is cast to Task.
            var task = (Task?)concreteHandlerInfo.HandlerMainMethodInfo.Invoke(concreteHandlerInfo.Handler, 
                new object?[] { input, 
                    new AdditionalRequestParams
                    {
                        CancellationToken = cancellationToken,
                        OperateLikeBase64 = operateLikeBase64
                    }
                });
            
            if (task is null)
            {
                throw new NotSupportedException($"Из результата обработки команды [{methodName}] получен пустой Task");
            }
            
            // The input is left open: its stream belongs to the caller, which may pass it to
            // another command and disposes it itself.
            await task;

            // The result type is known only at runtime, so Result is read by reflection from the
            // concrete Task<T> type instead of through a typed await.
            var resultPropertyInfo = task.GetType().GetProperty("Result");

            if (resultPropertyInfo is null)
            {
                throw new NotSupportedException($"Не удалось получить данные из результата при выполнение команды [{methodName}]");
            }
            
            var propValue = resultPropertyInfo.GetValue(task);

            // A null result is rejected, so the serializer always receives a non-null object.
            if (propValue is null)
            {
                throw new NotSupportedException($"Результат получения данных при выполнении команды [{methodName}] пуст");
            }

            return propValue;
        }
        #endregion
        
    }
}
