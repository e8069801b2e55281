/*
 * Drives one POS job after preparation. It marks the log item successful, sends the init status,
 * then feeds each top-level command to the interpreter delegate with one shared response map. The
 * loop stops after the first command flagged IsLast or as soon as the job is finalized. An
 * exception in the loop closes the job as failed with EXCEPTION. Only when the loop ends without
 * finalization is the job closed as successful with the collected map.
 */
using Newtonsoft.Json;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalPosSessionCoordinator
{
    internal async Task RunAsync(LegacyFiskalPosSessionContext context)
    {
        // Written before the init status is sent. A failed init then writes Error.
        context.WriteLogItemStatus(LogFlag.Success);

        var responseMap = new Dictionary<string, string>();

        if (!await context.TrySendPosInitStatusAsync())
        {
            context.WriteLogItemStatus(LogFlag.Error);
            return;
        }

        try
        {
            context.FastLog.Info("posCommands: starting sending commands to device");

            foreach (CommandHolder cmd in context.RequestDataResponse.Commands)
            {
                await context.HandleCommandAsync(cmd, context.PosProcessInfo, responseMap);
                if (context.IsFinalized())
                {
                    context.FastLog.Info("posCommands: stop requested after finalization");
                    return;
                }

                // Commands after the one marked IsLast are never sent, even if the list goes on.
                if (cmd.IsLast)
                {
                    break;
                }
            }

            context.FastLog.Info("posCommands: all commands sent succesfully");
        }
        catch (Exception e)
        {
            context.FastLog.Error(e, "stage=fiskal_commands code=COMMAND_STREAM_FAIL");
            // Here the serialized exception is the payload, not the response map.
            await context.CloseAfterFailAsync(context.PosProcessInfo, "EXCEPTION", JsonConvert.SerializeObject(e));
            return;
        }

        if (context.IsFinalized())
        {
            context.FastLog.Info("posCommands: skipping success close, already finalized");
            return;
        }

        await context.CloseAfterSuccessAsync(context.PosProcessInfo, responseMap);
    }
}

/// <summary>
/// Data and host delegates for one session, so the coordinator itself keeps no state.
/// </summary>
internal sealed class LegacyFiskalPosSessionContext
{
    internal required PosProcessInfo PosProcessInfo { get; init; }
    internal required GetRequestDataResponse RequestDataResponse { get; init; }
    internal required Func<Task<bool>> TrySendPosInitStatusAsync { get; init; }
    internal required Func<CommandHolder, PosProcessInfo, Dictionary<string, string>, Task> HandleCommandAsync { get; init; }
    internal required Func<PosProcessInfo, string, string, Task> CloseAfterFailAsync { get; init; }
    internal required Func<PosProcessInfo, Dictionary<string, string>, Task> CloseAfterSuccessAsync { get; init; }
    internal required Func<bool> IsFinalized { get; init; }
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required FastLog FastLog { get; init; }
}
