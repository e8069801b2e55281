using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using MasterHost.Abstractions.Enums;
using MasterHost.Abstractions.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Transport.Middleware;
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Exceptions;

namespace Base.Tests;

public class AgentVersionTests
{
    [Fact]
    public void ParsesComparesAndSubtractsMicroVersions()
    {
        var version = AgentVersion.Parse("10.0.1.25-3");
        Assert.Equal("10.0.1.25-3", version.ToString());
        Assert.True(version > AgentVersion.Parse("9.9.9"));
        Assert.Equal(new AgentVersion(9, 9, 9), version - 2);
        Assert.Throws<ArgumentException>(() => new AgentVersion(1, 0, 1) - 2);
        Assert.Throws<ArgumentException>(() => AgentVersion.Parse("1.2"));
    }
}

public class ApiExceptionTests
{
    [Fact]
    public void CarriesHttpStatusAndError()
    {
        var ex = new DiagNumNotFoundException("missing", "D-42");
        Assert.Equal(404, ex.StatusCode);
        Assert.Equal(TxCollectorErrors.DiagNumNotFound, ex.Error);
        Assert.Equal("D-42", ex.DiagnosticNum);
    }
}

public class ErrorDescriptionTests
{
    [Fact]
    public void SerializesErrorAsName()
    {
        var value = Enum.GetValues<ErrorType>()[0];
        var json = JsonSerializer.Serialize(new ErrorDescription(value, "t", "i"));
        Assert.Contains($"\"{value}\"", json);
    }
}

public class RequestLoggingMiddlewareTests
{
    private sealed class ListLogger : ILogger<CustomRequestLoggingMiddleware>
    {
        public List<string> Lines { get; } = new();
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null!;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => Lines.Add(formatter(state, exception));
    }

    [Fact]
    public async Task LogsRequestAndItsDuration()
    {
        var logger = new ListLogger();
        var middleware = new CustomRequestLoggingMiddleware(ctx => { ctx.Response.StatusCode = 201; return Task.CompletedTask; });
        var context = new DefaultHttpContext { TraceIdentifier = "trace-1" };
        context.Request.Method = "POST";
        context.Request.Path = "/sign";

        await middleware.InvokeAsync(context, logger);

        Assert.Equal(2, logger.Lines.Count);
        Assert.Contains("POST", logger.Lines[0]);
        Assert.Contains("/sign", logger.Lines[0]);
        Assert.Contains("201", logger.Lines[1]);
        Assert.Contains("trace-1", logger.Lines[1]);
    }
}
