/*
 * Records the outcome and duration of one processed method in a statistics collector. The base
 * class starts a stopwatch when it is constructed. The first read of GetElapsedTime stops the
 * stopwatch, so every later read returns the same duration. The derived class maps each of the
 * four outcomes to a MethodCallResultType and sends it together with the elapsed time. The base
 * class's own Save methods do nothing.
 */
using Processor.Interfaces;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.Services;
using System;

namespace Processor.Support.Services.ProcessorStatHandler;
public class ProcessorStatHandler : ProcessorStatHandlerBase
{
    private readonly IStatisticsCollector _statisticsCollector;

    public ProcessorStatHandler(IStatisticsCollector statisticsCollector)
    {
        _statisticsCollector = statisticsCollector;
    }

    public override void SaveSuccessOfOperate(string methodName) => Handle(methodName, MethodCallResultType.Success);
    public override void SaveFailureOfOperate(string methodName) => Handle(methodName, MethodCallResultType.Failure);
    public override void SaveCancelOfOperate(string methodName) => Handle(methodName, MethodCallResultType.Canceled);
    public override void SaveUnsupportedMethod(string methodName) => Handle(methodName, MethodCallResultType.Unsupported);

    private void Handle(string methodName, MethodCallResultType callResultType)
    {
        // The reported time runs from this handler's construction to the first read of
        // GetElapsedTime, not from the start of the method call.
        _statisticsCollector.AddMethod(methodName, GetElapsedTime, callResultType);
    }
}

public class ProcessorStatHandlerBase : IProcessorStatHandler
{
    private readonly System.Diagnostics.Stopwatch _stopwatch;

    public ProcessorStatHandlerBase()
    {
        _stopwatch = new System.Diagnostics.Stopwatch();
        _stopwatch.Start();
    }

    public TimeSpan GetElapsedTime
    {
        get
        {
            if (_stopwatch.IsRunning) _stopwatch.Stop();

            return _stopwatch.Elapsed;
        }
    }

    public virtual void SaveSuccessOfOperate(string methodName) { }

    public virtual void SaveFailureOfOperate(string methodName) { }

    public virtual void SaveCancelOfOperate(string methodName) { }

    public virtual void SaveUnsupportedMethod(string methodName) { }
}
