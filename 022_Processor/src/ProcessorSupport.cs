/*
 * Maps a request's method name to the handler that serves it. The constructor builds the lookup
 * once from all registered handlers. Handlers not supported on the current OS are dropped. At most
 * one handler with null Methods becomes the universal fallback, and the rest contribute their
 * method names, lower-cased, as dictionary keys. RetrieveMethodName reads the "MethodName"
 * property from a JSON stream, and GetProcessorHandler then resolves that name.
 */
using Helpers.Business;
using Microsoft.Extensions.Logging;
using Processor.Details;
using Processor.Interfaces;
using Processor.Interfaces.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;

namespace Processor;

public class ProcessorSupport : IProcessorSupport
{
    private readonly ILogger<ProcessorSupport> _logger;
    private readonly IJsonToStreamOperations _jsonToStreamOperations;
    private Dictionary<string, IProcessorHandlerInfo> _handlers;
    private IProcessorHandlerInfo _universalHandler;

    public ProcessorSupport(ILogger<ProcessorSupport> logger, IJsonToStreamOperations jsonToStreamOperations,
        IEnumerable<IProcessHandlerBase> handlers)
    {
        _logger = logger;
        _jsonToStreamOperations = jsonToStreamOperations;
        _handlers = new Dictionary<string, IProcessorHandlerInfo>();

        FillHandlers(handlers);
    }

    public async Task<string> RetrieveMethodName(Stream input)
    {
        string methodName;

        // Any failure while reading the stream is logged and rethrown as
        // MethodNotExtractExceptions, with the original as the inner exception.
        try
        {
            methodName = await _jsonToStreamOperations.DeserializePropertyFromJson(input, "MethodName");
        }
        catch (Exception e)
        {
           _logger.LogError(e, "Ошибка при попытке экстракции информации о методе для обработки!");
            throw new MethodNotExtractExceptions("Не удалось извлечь метод", e);
        }

        _logger.LogTrace($"Найден метод для обработки - [{methodName}]!");

        return methodName;
    }

    public IProcessorHandlerInfo GetProcessorHandler(string methodName)
    {
        if (string.IsNullOrEmpty(methodName)) throw new ArgumentException("Передано пустое описание имени метода для поиска!");

        // The name is lower-cased to match the keys built in FillHandlers, so "SignData" finds the
        // key "signdata". Unknown names fall back to _universalHandler, and the method throws only
        // when no universal handler exists.
        var found = _handlers.GetValueOrDefault(methodName.ToLower(), _universalHandler);

        if (found == null)
            throw new MethodHandlerNotFoundException(methodName);

        _logger.LogTrace($"Найден обработчик для метода [{methodName}]");

        return found;
    }

    private void FillHandlers(IEnumerable<IProcessHandlerBase> handlers)
    {
        var availableForCurrentOsHandlers = handlers
            .Where(q => q.SupportPlatform.IsOsSupport())
            .ToList();

        var handlersWithNoMethods = availableForCurrentOsHandlers
            .Where(h => h.Methods == null)
            .ToList();

        // Two or more handlers with null Methods would make the fallback ambiguous, so
        // construction fails.
        if (handlersWithNoMethods.Count > 1)
        {
            throw new InvalidOperationException("Универсальный метод может быть только 1!");
        }
            
        var universalMethodHandlerBase = handlersWithNoMethods.FirstOrDefault();

        _universalHandler = universalMethodHandlerBase == null ? null : new ProcessorHandlerInfo(universalMethodHandlerBase);

        var handlersWithMethodNames = availableForCurrentOsHandlers
            .Except(handlersWithNoMethods)
            .ToList();

        var handledMethods = handlersWithMethodNames
            .SelectMany(h => h.Methods)
            .ToList();

        // This duplicate check compares raw names. Names that differ only in case pass it, but
        // their lower-cased keys then collide in ToDictionary, which throws ArgumentException.
        if (handledMethods.ToHashSet().Count != handledMethods.Count)
        {
            throw new InvalidOperationException("Handlers have overlapped handled methods");
        }

        // Each method name becomes one key. A handler listing three methods gets three separate
        // ProcessorHandlerInfo wrappers around the same handler instance.
        _handlers = handlersWithMethodNames
            .SelectMany(handler => handler.Methods.Select(method => (Method: method, Handler: handler)))
            .ToDictionary(
                p => p.Method.ToLower(),
                p => (IProcessorHandlerInfo)new ProcessorHandlerInfo(p.Handler)
            );
    }
}
