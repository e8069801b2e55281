using Processor.Interfaces;
using System;
using System.Linq;
using System.Reflection;

namespace Processor.Details;

/// <summary>
/// Информация о типе входных и выходных параметрах процессора и информация о методе, переданном методе Type
/// аргументом.
/// </summary>
internal class ProcessorHandlerInfo : IProcessorHandlerInfo
{
    #region Fields

    private const string HandlerName = "Handler";

    #endregion

    #region Constructors

    /// <summary>
    /// MakeMe reflects over the handler, then the copy constructor copies its fields, since a
    /// constructor cannot call a static factory and assign from its result directly.
    /// </summary>
    internal ProcessorHandlerInfo(IProcessHandlerBase handler) : this(MakeMe(handler))
    {
    }

    #endregion

    #region Properties

    public IProcessHandlerBase Handler { get; }

    public Type InputType { get; }

    public Type OutputType { get; }

    public MethodInfo HandlerMainMethodInfo { get; }

    #endregion

    #region Constructors

    private ProcessorHandlerInfo(IProcessHandlerBase handler, Type inputType, Type outputType,
        MethodInfo handlerMainMethodInfo)
    {
        Handler = handler;
        InputType = inputType;
        OutputType = outputType;
        HandlerMainMethodInfo = handlerMainMethodInfo;
    }

    private ProcessorHandlerInfo(ProcessorHandlerInfo rhs) : this(rhs.Handler, rhs.InputType, rhs.OutputType,
        rhs.HandlerMainMethodInfo)
    {
    }

    #endregion

    private static ProcessorHandlerInfo MakeMe(IProcessHandlerBase handler)
    {
        var handlerType = handler.GetType();
        // Lookup by name only; more than one public overload named Handler makes GetMethod throw
        // AmbiguousMatchException.
        var handlerMethodInfo = handlerType.GetMethod(HandlerName)
                                 ?? throw new InvalidOperationException(handlerType.Name +
                                     " does not implement handler method " + HandlerName);

        //Первый параметр всегда содержит входные данные
        var inputType = handlerMethodInfo.GetParameters().First().ParameterType;

        //У любого хендлера должен быть возвращаемый тип, хоть что-то она должна отдать в ответ на запрос
        var outputType = handlerMethodInfo.ReturnType;

        return new ProcessorHandlerInfo(handler, inputType, outputType, handlerMethodInfo);
    }
}
