/*
 * Runs one remotely requested command in polling mode. It checks the host's request id, gets a
 * device id and a prepared request context from the bootstrap service, wraps the context into a
 * command envelope for the processor, and reports the processor's outcome back through that
 * service's completion call. HandleAsync drives the whole sequence. BuildCommand and BuildPayload
 * shape the envelope from the context and the configured command type, and TryCompleteFailureAsync
 * reports an exception once a context exists. Exceptions raised inside the sequence become a
 * failed OperationResult, with a distinct error code for each failing step.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.DTO.Propojka;
using QuataVik.Legacy;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup;

internal sealed class DaemonPollingCommandHandler : ICommandModeHandler
{
  private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
  /// <summary>
  /// Written into the SchemaVersion of every envelope built by BuildCommand.
  /// </summary>
  private const string DefaultSchemaVersion = "v1";
  private readonly string _commandType;
  /// <summary>
  /// Handed to PreparePropojkaCommandRequestAsync together with the request id and device id.
  /// </summary>
  private readonly string _fallbackCompleteEndpoint;
  /// <summary>
  /// Passed with each completion call, on both the normal path and the failure path, next to the
  /// payload.
  /// </summary>
  private readonly string _completionPayloadProperty;
  private readonly DaemonCommandProcessor _processor;
  private readonly QuataVik.Services.Abstractions.ILegacyDeviceBootstrapService _deviceBootstrapService;

  public DaemonPollingCommandHandler(
    ModeFlag mode,
    string commandType,
    string fallbackCompleteEndpoint,
    string completionPayloadProperty,
    DaemonCommandProcessor processor,
    QuataVik.Services.Abstractions.ILegacyDeviceBootstrapService deviceBootstrapService)
  {
    Mode = mode;
    _commandType = commandType;
    _fallbackCompleteEndpoint = fallbackCompleteEndpoint;
    _completionPayloadProperty = completionPayloadProperty;
    _processor = processor;
    _deviceBootstrapService = deviceBootstrapService;
  }

  /// <summary>
  /// The mode flag this handler was constructed for, set once in the constructor.
  /// </summary>
  public ModeFlag Mode { get; }

  public async Task<QuataVik.Services.Runtime.OperationResult> HandleAsync(QuataVik.Services.Abstractions.ILegacyModeHost mainForm, CancellationToken token)
  {
    // Declared outside the try so the catch block can tell whether a context already exists and,
    // if so, report the failure through it.
    QuataVik.Services.Abstractions.PropojkaCommandRequestContext? context = null;

    try
    {
      var requestIdRaw = mainForm.ApiCoreRequestId;
      // The id must parse as a GUID, but the raw text is what goes into the context request and
      // the envelope's CorrelationId. Any format Guid.TryParse accepts, such as one wrapped in
      // braces, is therefore carried through unchanged.
      if (string.IsNullOrWhiteSpace(requestIdRaw) || !Guid.TryParse(requestIdRaw, out _))
      {
        Log.Warn("Polling command {CommandType} rejected: PropojkaRequest id argument is missing or invalid.", _commandType);
        return QuataVik.Services.Runtime.OperationResult.Fail(
          "POLLING_COMMAND_REQUEST_ID_MISSING",
          "PropojkaRequest id argument is missing or invalid.");
      }

      // The device id is ensured first because the preparation call takes it as an argument.
      var deviceId = await _deviceBootstrapService.EnsureDeviceIdAsync(token).ConfigureAwait(false);
      context = await _deviceBootstrapService
        .PreparePropojkaCommandRequestAsync(requestIdRaw, deviceId, _fallbackCompleteEndpoint, token)
        .ConfigureAwait(false);

      if (context == null)
      {
        Log.Warn("Polling command {CommandType} rejected: PropojkaRequest context could not be prepared.", _commandType);
        return QuataVik.Services.Runtime.OperationResult.Fail(
          "POLLING_COMMAND_CONTEXT_MISSING",
          "PropojkaRequest context could not be prepared.");
      }

      var command = BuildCommand(context, requestIdRaw);
      var result = await _processor.ProcessAsync(command, token).ConfigureAwait(false);

      // Completion is called whatever the processor reported, so both failures and successes are
      // sent back. The processor's message and payload are forwarded as they are.
      var completionOk = await _deviceBootstrapService
        .CompletePropojkaCommandRequestAsync(
          context,
          result.Success,
          result.Message,
          _completionPayloadProperty,
          result.Payload,
          token)
        .ConfigureAwait(false);

      // The processor's own failure is checked first. When both the command and the completion
      // fail, the caller gets POLLING_COMMAND_FAILED rather than the completion error. A null
      // message becomes "Remote command failed.".
      if (!result.Success)
      {
        Log.Warn("Polling command {CommandType} reported failure: {Message}", _commandType, result.Message);
        return QuataVik.Services.Runtime.OperationResult.Fail(
          "POLLING_COMMAND_FAILED",
          result.Message ?? "Remote command failed.");
      }

      // Reached only when the command succeeded but the completion call returned false.
      if (!completionOk)
      {
        Log.Warn("Polling command {CommandType} completion callback failed. requestId={RequestId}", _commandType, context.RequestId);
        return QuataVik.Services.Runtime.OperationResult.Fail(
          "POLLING_COMMAND_COMPLETION_FAILED",
          "PropojkaRequest completion callback failed.");
      }

      return QuataVik.Services.Runtime.OperationResult.Ok("OK");
    }
    catch (Exception ex)
    {
      // Any exception lands here, including cancellation through the token. The context is still
      // null when the failure happened before preparation finished, so the log then shows a null
      // request id.
      Log.Error(ex, "Polling command {CommandType} handler failed. requestId={RequestId}", _commandType, context?.RequestId);

      // Failure is reported only once a context exists. If the exception came from the completion
      // call itself, completion is attempted once more, with success false and no payload.
      if (context != null)
        await TryCompleteFailureAsync(context, ex.Message, token).ConfigureAwait(false);

      return QuataVik.Services.Runtime.OperationResult.Fail("POLLING_COMMAND_EXCEPTION", ex.Message);
    }
  }

  /// <summary>
  /// Reports a failed outcome with no payload and swallows any exception from that call, logging it
  /// as a warning, so the caller's original error result is still returned.
  /// </summary>
  private async Task TryCompleteFailureAsync(
    QuataVik.Services.Abstractions.PropojkaCommandRequestContext context,
    string message,
    CancellationToken token)
  {
    try
    {
      await _deviceBootstrapService
        .CompletePropojkaCommandRequestAsync(
          context,
          false,
          message,
          _completionPayloadProperty,
          null,
          token)
        .ConfigureAwait(false);
    }
    catch (Exception ex)
    {
      Log.Warn(ex, "Polling command {CommandType} failure completion also failed. requestId={RequestId}", _commandType, context.RequestId);
    }
  }

  /// <summary>
  /// MessageId is the context's request id formatted with the "D" specifier, while CorrelationId is
  /// the raw request id text from the host. The timestamp is taken in UTC at build time.
  /// </summary>
  private DaemonCommandEnvelopeDto BuildCommand(
    QuataVik.Services.Abstractions.PropojkaCommandRequestContext context,
    string correlationId)
  {
    return new DaemonCommandEnvelopeDto
    {
      SchemaVersion = DefaultSchemaVersion,
      MessageId = context.RequestId.ToString("D"),
      CorrelationId = correlationId,
      CommandType = _commandType,
      TimestampUtc = DateTime.UtcNow,
      Payload = BuildPayload(context)
    };
  }

  /// <summary>
  /// Chooses the payload by an exact, case-sensitive match on the command type. "ProbeFile" yields
  /// a dictionary holding only path, "RunDryRun" yields idDevice and sampleLimit, and any other
  /// type, including "probefile", sends a null payload.
  /// </summary>
  private object? BuildPayload(QuataVik.Services.Abstractions.PropojkaCommandRequestContext context)
  {
    if (string.Equals(_commandType, "ProbeFile", StringComparison.Ordinal))
    {
      return new Dictionary<string, object?>(StringComparer.Ordinal)
      {
        ["path"] = context.Path
      };
    }

    if (string.Equals(_commandType, "RunDryRun", StringComparison.Ordinal))
    {
      return new Dictionary<string, object?>(StringComparer.Ordinal)
      {
        ["idDevice"] = context.IdDevice,
        ["sampleLimit"] = context.SampleLimit
      };
    }

    return null;
  }
}
