using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Helpers.Business;

namespace Processor.Interfaces
{
    /// <summary>
    /// Answers one JSON request of a client: the handler is picked by the request's MethodName.
    /// </summary>
    public interface IProcessor
    {
        Task<Stream> Process(Stream input, string traceIdentifier, CancellationToken cancellationToken);
        Task<Stream> GenerateErrorDesc(Exception ex, string traceIdentifier);
        Task<Stream> GenerateErrorDesc(Exception ex, string traceIdentifier, string errorType);
    }

    public interface IProcessorSupport
    {
        Task<string> RetrieveMethodName(Stream input);
        IProcessorHandlerInfo GetProcessorHandler(string methodName);
    }

    public interface IProcessHandlerBase
    {
        /// <summary>Wire names served; null marks the universal handler for every other name.</summary>
        string[] Methods { get; }
        SupportPlatform SupportPlatform { get; }
    }

    public interface IProcessHandler<TInputDto, TOutputDto> where TInputDto : class where TOutputDto : class
    {
        Task<TOutputDto> Handler(TInputDto input, AdditionalRequestParams additionalParams);
    }

    public interface IProcessorHandlerInfo
    {
        IProcessHandlerBase Handler { get; }
        Type InputType { get; }
        Type OutputType { get; }
        MethodInfo HandlerMainMethodInfo { get; }
    }

    public class AdditionalRequestParams
    {
        public CancellationToken CancellationToken { get; set; }

        /// <summary>
        /// Content fields hold base64 text (as clients send them); a caller with raw content sets false.
        /// </summary>
        public bool OperateLikeBase64 { get; set; } = true;
    }

    /// <summary>The "Processor" section of the agent's settings.</summary>
    public interface IConfig
    {
        string DcServiceName { get; }
        TimeSpan CpLicenseExpirationThreshold { get; }
    }

    public interface IProcessorStatHandler
    {
        TimeSpan GetElapsedTime { get; }
        void SaveSuccessOfOperate(string methodName);
        void SaveFailureOfOperate(string methodName);
        void SaveCancelOfOperate(string methodName);
        void SaveUnsupportedMethod(string methodName);
    }
}

namespace Processor.Interfaces.Support
{
    using System.Security.Cryptography.X509Certificates;

    public interface IDoclinerStatus
    {
        bool Exist { get; set; }
        StoreLocation GetActualStore { get; }
        void SetSystemStatus();
    }

    /// <summary>What the current request did with private keys, for the licence-expiry window.</summary>
    public interface ICertificateLicenseInfo
    {
        bool PrivateKeyUsed { get; set; }
        bool AreAllCertsWithCpLicense { get; set; }
        void Reset();
    }

    public interface ICpLicenseExpiresService
    {
        Task HandleCpLicenseExpiration(ICertificateLicenseInfo certLicenseInfo);
    }
}

namespace Processor.Interfaces.DelayService
{
    public interface IDelayService
    {
        Task PerformDelay(CancellationToken cancellationToken);
    }

    public interface IDelayServiceConfiguration
    {
        bool IsActive { get; }
        int MinimumDelaySec { get; }
        int MaximumDelaySec { get; }
    }
}

namespace Processor.Interfaces.Logging
{
    public interface IRequestLogProvider
    {
        void LogSocketMethodCalled(string methodName, string requestId);
        void LogEmptyResponse(string requestId);
        void LogRequestEnd(string methodName, string requestId, TimeSpan elapsed);
        void LogGeneralError(Exception ex, string methodName, string requestId, Stream request);
        void LogRequestCancelled(string methodName, string requestId, TimeSpan elapsed, Stream request);
        void LogRequest(string methodName, string requestId, Stream request);
        void LogResponse(string methodName, string requestId, Stream response);
        void LogWhenMethodNotFound(string requestId, Stream request, Exception ex);
    }
}

namespace Processor.Interfaces.Exceptions
{
    public class MethodNotExtractExceptions : Exception
    {
        public MethodNotExtractExceptions(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MethodHandlerNotFoundException : Exception
    {
        public MethodHandlerNotFoundException(string methodName) : base($"Не найден обработчик для метода [{methodName}]") { }
    }
}

namespace Processor.Interfaces.Exceptions
{
    /// <summary>The PIN could not be had from the client (no answer, cancel, or an answer of another kind).</summary>
    public class PasswordProcessingException : Exception
    {
        public PasswordProcessingException(string message) : base(message) { }
    }
}
