/*
 * Routes one stream-encoded request to a handler chosen by its method name and returns either the
 * serialized response or a serialized error description. Process reads the method name and
 * resolves a handler. Invoke then deserializes the input, awaits the delay service, calls the
 * handler's method by reflection and serializes the task's result. GetError turns most failures
 * into error streams: it logs, records a failure statistic and picks a crypto-specific or a
 * generic error shape. Cancellations and failed name extraction are rethrown instead. The log
 * provider and statistics handler are fetched at the start of each Process call, and the private
 * helpers read them from fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Helpers;
using Helpers.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DelayService;
using Processor.Interfaces.DTO;
using Processor.Interfaces.DTO.Decrypt;
using Processor.Interfaces.DTO.Enums;
using Processor.Interfaces.Logging;
using Processor.Interfaces.Support;
using TA.Services.Interfaces.TokenOperations;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Support;
using TA.IxdeTro.Integration.Extensions;
using TA.Ui.Interfaces;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using IxdeTro.Interface.Exceptions;
using Processor.Interfaces.Exceptions;

namespace Processor
{
    public class Processor : IProcessor
    {
        private readonly ILogger<Processor> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly IDelayService _delayService;
        private readonly IJsonToStreamOperations _jsonToStreamOperations;
        private readonly IProcessorSupport _processorSupport;
        private readonly ICpLicenseExpiresService _cpLicenseExpiresService;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;
        private readonly IUiOperation _uiOperation;
        private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
        private readonly ICertSearcher _certSearcher;
        private readonly ITokenFunctions _tokenFunctions;
        private readonly ITokenDriverService _tokenDriverService;

        /// <summary>
        /// Assigned at the start of each Process call. GetError, LogCancelled and Invoke read these
        /// fields, so they are null until Process has run.
        /// </summary>
        private IRequestLogProvider _logProvider;
        private IProcessorStatHandler _statHandler;

        public Processor(
            ILogger<Processor> logger,
            IServiceProvider serviceProvider,
            IDelayService delayService,
            IJsonToStreamOperations jsonToStreamOperations,
            IProcessorSupport processorSupport,
            ICpLicenseExpiresService cpLicenseExpiresService, 
            ICertificateLicenseInfo certificateLicenseInfo,
            IUiOperation uiOperation,
            ICryptoProInfoAdapter cryptoProInfoAdapter,
            ICertSearcher certSearcher,
            ITokenFunctions tokenFunctions,
            ITokenDriverService tokenDriverService
        )
        {
            _jsonToStreamOperations = jsonToStreamOperations;
            _delayService = delayService;
            _serviceProvider = serviceProvider;
            _processorSupport = processorSupport;
            _cpLicenseExpiresService = cpLicenseExpiresService;
            _certificateLicenseInfo = certificateLicenseInfo;
            _uiOperation = uiOperation;
            _cryptoProInfoAdapter = cryptoProInfoAdapter;
            _logger = logger;
            _certSearcher = certSearcher;
            _tokenFunctions = tokenFunctions;
            _tokenDriverService = tokenDriverService;
        }

        public async Task<Stream> Process(Stream input, string traceIdentifier, CancellationToken cancellationToken)
        {
            _logProvider = _serviceProvider.GetRequiredService<IRequestLogProvider>();
            _statHandler = _serviceProvider.GetRequiredService<IProcessorStatHandler>();
            string methodName;
            try
            {
                // Only MethodNotExtractExceptions is logged before rethrowing. No error stream is
                // built, and because this sits outside the later try, no request-end log is
                // written either.
                methodName = await _processorSupport.RetrieveMethodName(input);
            }
            catch (MethodNotExtractExceptions e)
            {
                _logProvider.LogWhenMethodNotFound(traceIdentifier, input, e);
                throw;
            }

            _logProvider.LogSocketMethodCalled(methodName, traceIdentifier);
            _logProvider.LogRequest(methodName, traceIdentifier, input);

            try
            {
                // An unknown name raises MethodHandlerNotFoundException. It is counted as an
                // unsupported method and answered with an error stream rather than rethrown.
                var concreteHandlerInfo = _processorSupport.GetProcessorHandler(methodName);
                var result = await Invoke(input, concreteHandlerInfo, methodName, traceIdentifier, cancellationToken);
                // License-expiration handling and the reset of the shared license info run only
                // when the handler completes without throwing. Failing requests skip both.
                await _cpLicenseExpiresService.HandleCpLicenseExpiration(_certificateLicenseInfo);
                _certificateLicenseInfo.Reset();
                // A null result is still returned, but it is logged as an empty response and not
                // counted as a success.
                if (result != null)
                {
                    _statHandler.SaveSuccessOfOperate(methodName);
                }
                else
                {
                    _logProvider.LogEmptyResponse(traceIdentifier);
                }

                return result;
            }
            catch (MethodHandlerNotFoundException e)
            {
                _statHandler.SaveUnsupportedMethod(methodName);
                return await GetError(traceIdentifier, e, methodName, input);
            }
            catch (OperationCanceledException)
            {
                LogCancelled(traceIdentifier, methodName, input);
                throw;
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException is OperationCanceledException innerException)
                {
                    LogCancelled(traceIdentifier, methodName, input);
                    throw innerException;
                }

                return await GetError(traceIdentifier, e, methodName, input);
            }
            catch (IxdeTroException e)
            {
                // The expired-license window is shown only for this crypto error code when the
                // adapter reports a license error level of at least 6. The error stream is
                // returned in either case.
                if (e.CryptoErrorCode == 1627 &&
                    _cryptoProInfoAdapter.GetCurrentLicenseErrorLevel() >= 6)
                {
                    await _uiOperation.ShowCpLicenseExpiredWindow();
                }

                return await GetError(traceIdentifier, e, methodName, input);
            }
            catch (Exception e)
            {
                return await GetError(traceIdentifier, e, methodName, input);
            }
            finally
            {
                // Runs on every exit from the try, including rethrown cancellations, so each call
                // that got past name extraction logs its end with the elapsed time.
                _logProvider.LogRequestEnd(methodName, traceIdentifier, _statHandler.GetElapsedTime);
            }
        }

        public Task<Stream> GenerateErrorDesc(Exception ex, string traceIdentifier)
        {
            // A null error type keeps the default message, which embeds the trace identifier.
            return GenerateErrorDesc(ex, traceIdentifier, null);
        }

        public async Task<Stream> GenerateErrorDesc(Exception ex, string traceIdentifier, string errorType)
        {
            var err = ExceptionHelper.GetAllInnerExceptionMessage(ex);
            var errorInfo = $"Произошла ошибка при обработке подключения с id [{traceIdentifier}]: {err}";

            // A non-empty errorType replaces the whole message, so ErrorInfo no longer contains
            // the trace identifier. Error still holds the combined inner-exception text, and
            // Category holds the exception's full runtime type name.
            if (!string.IsNullOrEmpty(errorType))
            {
                errorInfo = errorType;
            }

            var errObj = new UniversalErrorResultDto
            {
                Error = err,
                Category = ex.GetType().ToString(),
                ErrorInfo = errorInfo
            };
            return await SerializeJson(errObj);
        }

        private async Task<Stream> SerializeJson<T>(T errorObject)
        {
            return await _jsonToStreamOperations.SerializeObject(errorObject);
        }

        /// <summary>
        /// First tries the detailed decrypt error. Only when that returns null is the generic shape
        /// used, with ObsoleteCryptoProVersion set for ObsoleteCryptoVersionException and no error
        /// code otherwise.
        /// </summary>
        private async Task<Stream> GenerateErrorDesc(string traceIdentifier, IxdeTroException ex)
        {
            var answer = ExceptionHelper.GetAllInnerExceptionMessage(ex);
            var errorInfo = $"Произошла ошибка при обработке подключения с id [{traceIdentifier}]: {answer}";
            var tokenErrorStream = await ValidateToTokenError(ex, answer, errorInfo);
            if (tokenErrorStream != null)
            {
                return tokenErrorStream;
            }

            var errorResult = new UniversalErrorResultDto
            {
                Error = answer,
                Category = ex.GetType().ToString(),
                ErrorInfo = errorInfo,
                ErrorCode = ex is ObsoleteCryptoVersionException?
                    ErrorCodes.ObsoleteCryptoProVersion : null
            };
            return await SerializeJson(errorResult);
        }

        /// <summary>
        /// Returns null, meaning "use the generic error", whenever the detailed report cannot be
        /// built. That happens when the exception is not a DecryptException, when no listed code is
        /// in the message, when the certificate is not found, or when anything throws while the
        /// report is built.
        /// </summary>
        private async Task<Stream> ValidateToTokenError(IxdeTroException ex, string answer, string errorInfo)
        {
            try
            {
                var decryptException = ex as DecryptException;
                if (decryptException is null)
                {
                    return null;
                }
                _logger.LogError($"Предполагалось использовать алгоритм [{decryptException.CryptAlgorithm}] с сертификатом {decryptException.Recipient.PropertyList()}");
                var listOfAvailableErrors = new List<string>
                {
                    "-2146435038",
                    "-2146893795",
                    "-2146893804",
                    "87"
                };
                // A code matches only when it follows a colon and a space. For example, a message
                // containing ": 87" matches the last entry, but a message with "87" alone does
                // not.
                if (!listOfAvailableErrors.Any(q => decryptException.Message.Contains($": {q}")))
                {
                    _logger.LogWarning("Код ошибки не содержится в списке для обработки. Вернем стандартную ошибку");
                    return null;
                }

                // Starts as the default decrypt code, and the checks below may overwrite it. The
                // algorithm check comes last, so when both the token driver and the algorithm
                // checks fail, GostR3412XNotSupported is reported.
                var cryptoError = ErrorCodes.DefaultDecryptError;
                if (!_certSearcher.TryGetCertTokenBySerialNumber(
                            decryptException.Recipient.SerialNumber,
                            out var x509))
                {
                    _logger.LogWarning("Не найдено информации о сертификате или токене в нем. Вернем стандартную ошибку!");
                    return null;
                }

                // The found certificate is disposed when the method returns, after the error has
                // been serialized from it.
                using var cert = x509;
                {
                    var isValidTokenDriver = _tokenDriverService.ValidateTokenDriver();
                    if (!isValidTokenDriver)
                    {
                        cryptoError = ErrorCodes.StorageDllError;
                    }

                    var cryptAlgorithm = _tokenFunctions.GetCryptAlgorithm(cert.TokenInfo);
                    // HasFlag is true only when the token's algorithm set includes every bit of
                    // the requested algorithm.
                    var isSupport = cryptAlgorithm.HasFlag(decryptException.CryptAlgorithm);
                    if (!isSupport)
                    {
                        cryptoError = ErrorCodes.GostR3412XNotSupported;
                    }

                    var errorResult = new UnSupportTokenAlgorithmDecryptError
                    {
                        Error = answer,
                        Category = ex.GetType().ToString(),
                        ErrorInfo = errorInfo,
                        ErrorCode = cryptoError,
                        AdditionalInfo = new AdditionalInfo
                        {
                            Algorithm = decryptException.CryptAlgorithm.Convert(),
                            Cert = cert.ConvertCert(),
                            TokenDescription = new TokenDescription
                            {
                                TokenInfo = cert.TokenInfo.ConvertTokenInfo(),
                                IsDriverPathValid = isValidTokenDriver,
                                IsTokenSupportAlgorithm = isSupport
                            }
                        }
                    };
                    return await SerializeJson(errorResult);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке обработать ошибку по новому. Вернем базовую ошибку");
                return null;
            }
        }

        /// <summary>
        /// Logs the failure together with the input and counts it as a failed operation. It then
        /// uses the crypto-aware description for IxdeTroException and the generic one for every
        /// other exception.
        /// </summary>
        private async Task<Stream> GetError(string traceIdentifier, Exception ex, string methodName, Stream input)
        {
            _logProvider.LogGeneralError(ex, methodName, traceIdentifier, input);
            _statHandler.SaveFailureOfOperate(methodName);
            if (ex is IxdeTroException txEx)
            {
                return await GenerateErrorDesc(traceIdentifier, txEx);
            }

            return await GenerateErrorDesc(ex, traceIdentifier);
        }

        /// <summary>
        /// Shared by both cancellation paths in Process, so each records the cancel statistic and
        /// logs the elapsed time the same way.
        /// </summary>
        private void LogCancelled(string traceIdentifier, string methodName, Stream input)
        {
            _statHandler.SaveCancelOfOperate(methodName);
            _logProvider.LogRequestCancelled(methodName, traceIdentifier, _statHandler.GetElapsedTime, input);
        }

        private async Task<Stream> Invoke(Stream input,
            IProcessorHandlerInfo concreteHandlerInfo,
            string methodName,
            string traceIdentifier,
            CancellationToken cancellationToken)
        {
            var inputType = concreteHandlerInfo.InputType;
            // The handler declares its input type, and the request stream is deserialized into
            // that type at runtime.
            var inputDto = await _jsonToStreamOperations.DeserializeObject(input, inputType);

            // The request's cancellation token is passed to the delay, which runs before the
            // handler is called.
            await _delayService.PerformDelay(cancellationToken);

            // let exceptions be thrown by invoke (Reflection machinery anyway requires top-level invocation with target)
            var task = concreteHandlerInfo.HandlerMainMethodInfo
                .Invoke(
                    concreteHandlerInfo.Handler,
                    new object[] { inputDto, new AdditionalRequestParams { CancellationToken = cancellationToken } })
                as Task;

            // If the handler method does not return a Task, the as-cast yields null and the call
            // is rejected with NotSupportedException. Process turns that into an error stream.
            if (task is null)
            {
                throw new NotSupportedException();
            }

            // Exceptions raised after the handler's first await come out here unwrapped. This is
            // why Process catches OperationCanceledException both directly and inside
            // TargetInvocationException.
            await task;
            // The input DTO is disposed only after the handler's task completes successfully. A
            // throwing handler skips this.
            if (inputDto is IDisposable disposable)
            {
                disposable.Dispose();
            }

            var taskType = task.GetType();
            // The output type is known only at runtime, so the result is read through the Result
            // property of the task's runtime type. A task type without that property is rejected.
            var outputProperty = taskType.GetProperty("Result");
            if (outputProperty is null)
            {
                throw new NotSupportedException();
            }

            var outputDto = outputProperty.GetValue(task);
            var outputBytes = await _jsonToStreamOperations.SerializeObject(outputDto);

            // The output DTO is disposed only after it has been serialized into the response
            // stream, which is logged and returned.
            if (outputDto is IDisposable disposableOutput)
            {
                disposableOutput.Dispose();
            }

            _logProvider.LogResponse(methodName, traceIdentifier, outputBytes);

            return outputBytes;
        }
    }
}
