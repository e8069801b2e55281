using Processor.Interfaces.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Helpers.FileSystem;
using Processor.Interfaces.DTO.Const;
using TA.Services.Interfaces.LoggingProvider;
using Telbenix.Optimization.Abstractions;


namespace Processor.Logging;

/// <summary>
/// Провайдер для логирования запросов
/// </summary>
public class RequestLogProvider(
    ILogger<RequestLogProvider> logger,
    IAgentLogProvider globalLogProvider,
    IConfig optimizationConfig)
    : IRequestLogProvider

{
    #region Fields

    private readonly ILogger<RequestLogProvider> _logger = logger;
    private readonly IAgentLogProvider _globalLogProvider = globalLogProvider;
    private readonly IConfig _optimizationConfig = optimizationConfig;
    /// <summary>
    /// One instance per request scope: the start time and id name the folder for large payload
    /// dumps.
    /// </summary>
    private readonly DateTime _requestStart = DateTime.Now;
    /// <summary>
    /// Separates dumps of repeated calls with the same method and request id started in the same
    /// second.
    /// </summary>
    private readonly Guid _requestId = Guid.NewGuid();

    /// <summary>
    /// Список методов MVC, для которых на Info уровне не нужно логировать вызов	
    /// (такие методы вызываются вебклиентом постоянно, будет не сильно информативно показывать каждый)
    /// </summary>
    private readonly List<string> _mvcMethods =
    [
        "SignAttach".ToLower(),
        "GetCertificateByThumb".ToLower(),
        "LoadAllCerts".ToLower(),
        "GetVersion".ToLower(),
        "GetStoragesInfo".ToLower(),
        "TryLaunchAsAdmin".ToLower(),
        "FindExistingCertificateInToken".ToLower(),
        "DeleteContainerFromCsp".ToLower(),
        "CreateCertificateRequest".ToLower(),
        "InstallCertificate".ToLower(),
        "BackupKey".ToLower(),
        "TestMethod".ToLower(),
        MethodNames.CheckDoclinerService.ToLower()
    ];

    #endregion

    #region Methods

    public void LogSocketMethodCalled(string methodName, string requestId)
    {
        _logger.LogInformation($"Попытка вызвать из вебсокета метод: {methodName}. Идентификатор запроса: [{requestId}]");
    }

    /// <summary>
    /// Логирование пустого ответа
    /// </summary>
    /// <param name="requestId">Идентификатор запроса</param>
    public void LogEmptyResponse(string requestId)
    {
        _logger.LogWarning("Контент результата на запрос ПУСТОЙ. Идентификатор запроса: [" + requestId + "].");
    }

    /// <summary>
    /// Залогировать окончание работы над методом
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="elapsed">Попрошедшее время с начала вызова метода</param>
    public void LogRequestEnd(string methodName, string requestId, TimeSpan elapsed)
    {
        _logger.LogInformation($"Общее время работы над методом [{methodName}] на запросе с идентификатором [{requestId}]: {elapsed}");
    }

    /// <summary>
    /// Залоггировать неожиданную ошибку при работе над методом
    /// </summary>
    /// <param name="ex">Перехваченное исключение</param>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="request">Запрос</param>
    public void LogGeneralError(Exception ex, string methodName, string requestId, Stream request)
    {
        _logger.LogError(ex, $"Ошибка при работе метода [{methodName}] на запросе с идентификатором [{requestId}]");
        // Errors log the request body at Error level, so large payloads are written to file even
        // without extended logging.
        LogInternal(methodName, requestId, request, true, LogLevel.Error);
    }

    /// <summary>
    /// Залогировать отменненый запрос
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="elapsed">Попрошедшее время с начала вызова метода</param>
    /// <param name="request">Запрос</param>
    public void LogRequestCancelled(string methodName, string requestId, TimeSpan elapsed, Stream request)
    {
        _logger.LogWarning($"Запрос с идентфикатором: [{requestId}] был отменен при выполнении метода" +
                           $" [{methodName}]. Общее время работы составило {elapsed}");
        // Cancelled requests log the body at Warning level, so large payloads are written to file
        // as well.
        LogInternal(methodName, requestId, request, true, LogLevel.Warning);
    }


    /// <summary>
    /// Логирование запроса
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="request">Запрос</param>
    public void LogRequest(string methodName, string requestId, Stream request)
    {
        // Request bodies use the default Trace level.
        LogInternal(methodName, requestId, request, true);
    }

    /// <summary>
    /// Логирование ответа
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="response">Ответ</param>
    public void LogResponse(string methodName, string requestId, Stream response)
    {
        LogInternal(methodName, requestId, response, false);
    }

    /// <summary>
    /// Logged under the name "not_found" because the method could not be read from the request.
    /// </summary>
    public void LogWhenMethodNotFound(string requestId, Stream request, Exception ex)
    {
        _logger.LogError(ex, "Ошибка при получении информации о методе из запроса с id [" + requestId + "]");
        LogInternal("not_found", requestId, request, true, LogLevel.Error);
    }
    #endregion



    #region Private methods


    /// <summary>
    /// Внутренний метод для логирования информации относительно полученных данных websocket'а
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="data">Полученные данные</param>
    /// <param name="isRequest">Является ли log запросом</param>
    /// <param name="preferredLogLevel">Уровень, на котором должны логироваться методы не из MVC</param>
    private void LogInternal(string methodName, string requestId, Stream data, bool isRequest,
        LogLevel preferredLogLevel = LogLevel.Trace)
    {
        try
        {
            // Reading must begin at the start; the finally block rewinds again so later readers
            // get the full stream.
            data.Seek(0, SeekOrigin.Begin);

            //если размеры Stream подходят для отображения в подробных логах
            if (data.Length + data.Length <= _optimizationConfig.MaxFileSizeInMemory)
            {
                LogToCommon(methodName, requestId, data, isRequest, preferredLogLevel);
                return;
            }

            //Иначе делаем доп. файл, но только при расширенном логировании или уровне выше трейса
            if (!_globalLogProvider.ExtendedLogging && preferredLogLevel == LogLevel.Trace)
                return;

            LogToFile(methodName, requestId, data, isRequest, preferredLogLevel);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                $"Ошибка при логировании запроса по методу [{methodName}] из подключения с id [{requestId}]");
        }
        finally
        {
            data.Seek(0, SeekOrigin.Begin);
        }
    }

    /// <summary>
    /// Обычное логирование запроса/ответа в лог в текстовом малом формате
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="data">Полученные данные</param>
    /// <param name="isRequest">Является ли log запросом</param>
    /// <param name="preferredLogLevel">Уровень, на котором должны логироваться методы не из MVC</param>
    private void LogToCommon(string methodName, string requestId, Stream data, bool isRequest, LogLevel preferredLogLevel)
    {
        // The final true leaves the data stream open for the caller; -1 uses the default buffer
        // size.
        using var streamReader = new StreamReader(data, Encoding.UTF8, true, -1, true);
        var text = isRequest ? "Запрос пришедший" : "Ответ отправленный";
        // Frequent web client methods are never logged at Information; otherwise the preferred level is used.
        var logLevel = _mvcMethods.Contains(methodName.ToLower()) && preferredLogLevel == LogLevel.Information
            ? LogLevel.Trace
            : preferredLogLevel;

        _logger.Log(logLevel,
            $"Идентификатор запроса: [{requestId}]. " +
            $"{text} по websocket: '{streamReader.ReadToEnd()}'");
    }

    /// <summary>
    /// Завернуть данные (запрос, ответ) во временный файл и сохранить отдельным logом в запросном интерфейсе
    /// </summary>
    /// <param name="methodName">Название вызванного метода</param>
    /// <param name="requestId">Идентификатор запроса</param>
    /// <param name="data">Полученные данные</param>
    /// <param name="isRequest">Является ли log запросом</param>
    /// <param name="preferredLogLevel">Уровень, на котором должны логироваться методы не из MVC</param>
    private void LogToFile(string methodName, string requestId, Stream data, bool isRequest, LogLevel preferredLogLevel)
    {
        //Диретория общих логов, все файлы в ней отправляем в платформенную часть
        var currentCommonLogDir = _globalLogProvider.GetCurrentLogDir();

        var jsonFileName = isRequest ? "request.json" : "response.json";
        var zipFileName = isRequest ? "request.zip" : "response.zip";
        var loggedSubject = isRequest ? "запроса" : "ответа";

        // With no log directory, nothing is written, to avoid saving into an undefined location.
        if (String.IsNullOrEmpty(currentCommonLogDir))
        {
            _logger.LogCritical("Не удалось получить директорию хранения логов.");
            return;
        }

        var requestTraceDir = Path.Combine(currentCommonLogDir, "RequestTrace");
        // Both requestId and methodName come from the request and could contain path segments such
        // as "..".
        var requestLogDir = Path.Combine(requestTraceDir, requestId,
            $"{methodName}_{_requestStart:dd.MM.yyyy_hh.mm.ss}_{_requestId.ToString()}");

        // Rejects any combined path that resolves outside RequestTrace.
        if (!IsInsideDirectory(requestTraceDir, requestLogDir))
        {
            _logger.LogWarning($"Недопустимый путь для файла лога {loggedSubject} по методу [{methodName}] " +
                               $"из подключения с id [{requestId}].");
            return;
        }

        if (!Directory.Exists(requestLogDir))
            Directory.CreateDirectory(requestLogDir);

        var filePath = Path.Combine(requestLogDir, zipFileName);

        data.Seek(0, SeekOrigin.Begin);
        // The zip holds one entry named request.json or response.json.
        data.ArchiveFile(filePath, jsonFileName);

        _logger.Log(preferredLogLevel,
            $"В процессе запроса {requestId} обрабатывались большие данные. " +
            $"Отдельный файл лога {loggedSubject} сохранен в {filePath}");
    }

    /// <summary>
    /// Проверить, что путь находится внутри базовой директории
    /// </summary>
    /// <param name="baseDir">Базовая директория</param>
    /// <param name="path">Проверяемый путь</param>
    private static bool IsInsideDirectory(string baseDir, string path)
    {
        var fullBase = Path.GetFullPath(baseDir);
        // The trailing separator stops a sibling folder like "RequestTraceX" from matching the
        // prefix "RequestTrace".
        if (!fullBase.EndsWith(Path.DirectorySeparatorChar))
            fullBase += Path.DirectorySeparatorChar;

        // The comparison ignores case, so paths differing only in case are treated as the same
        // directory.
        return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
    }

    #endregion
}
