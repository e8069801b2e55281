/*
 * Runs a scripted list of device commands for a fiscal job. Each ordinary command is sent through
 * the context, and its byte reply is checked either against a plain success byte or against a list
 * of byte or string rules. The result picks a nested success or fail list, which runs through the
 * same code. FTCLOSE is handled further: a wait reply is polled until it changes or ten minutes
 * pass, and a marker key in the response map tracks whether its last reply was 0x06. All I/O, VAT
 * data, warning storage and job closing come from delegates in
 * LegacyFiskalCommandInterpreterContext, and each step checks IsFinalized so no work follows a
 * close.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

/// <summary>
/// Keeps no per-job state. Everything that changes lives in the response map and context passed
/// into each call, so one instance can serve successive jobs.
/// </summary>
internal sealed class LegacyFiskalCommandInterpreter(FastLog logger)
{
    private readonly FastLog _logger = logger;
    /// <summary>
    /// Written into the response map when an FTCLOSE reply, after polling, is the single byte 0x06,
    /// and removed for any other such reply. Because it lives in the same map, it is also part of
    /// the JSON sent with failure closes.
    /// </summary>
    private const string FtCloseAckPendingMarkerKey = "__ftclose_ack_pending";

    /// <summary>
    /// Runs a nested success or fail list in order, sharing the caller's response map and context.
    /// It stops before the next command once the job is finalized, so a close inside a sub-command
    /// ends the whole chain. An empty list does nothing.
    /// </summary>
    internal async Task RunSubCommandsAsync(
        List<CommandHolder> commands,
        PosProcessInfo posProcessInfo,
        Dictionary<string, string> responseMap,
        LegacyFiskalCommandInterpreterContext context)
    {
        foreach (CommandHolder cmd in commands)
        {
            if (context.IsFinalized())
            {
                return;
            }

            await HandleCommandAsync(cmd, posProcessInfo, responseMap, context);
        }
    }

    /// <summary>
    /// Handles one command. A special command only triggers a named action. Any other command is
    /// sent, its reply checked, and its text optionally stored in the response map. It returns
    /// early whenever the context reports finalization, which is how a failure close anywhere,
    /// including inside nested lists, stops further work.
    /// </summary>
    internal async Task HandleCommandAsync(
        CommandHolder cmd,
        PosProcessInfo posProcessInfo,
        Dictionary<string, string> responseMap,
        LegacyFiskalCommandInterpreterContext context)
    {
        if (context.IsFinalized())
        {
            return;
        }

        if (!cmd.IsSpecial)
        {
            // Placeholders with no matching entry in VatRatesMap stay in the sent string as
            // written.
            string cmdStr = ResolveCommandTemplate(cmd, context.VatRatesMap);

            // data is the raw byte reply. String rules and PlaceInResponse use the text form,
            // which is read separately through GetResponseText.
            byte[] data = context.ExecuteCommand(cmd, cmdStr);
            bool isFtClose = IsFtCloseCommand(cmd);
            if (isFtClose)
            {
                // Only a reply that is the single wait-for-card byte is polled. Any other first
                // reply is used unchanged.
                FtCloseResolutionResult ftCloseResult = await
                    ResolveFtCloseResponseAsync(cmd, data, context, posProcessInfo, responseMap);
                data = ftCloseResult.ResponseData;

                // On timeout the job has already been closed with FTCLOSE_PENDING_TIMEOUT and data
                // is empty, so no checks or sub-lists run.
                if (ftCloseResult.TimedOut || context.IsFinalized())
                {
                    return;
                }

                if (context.IsFinalized())
                {
                    return;
                }

                // Runs only for a reply that survived polling, so the marker reflects the final
                // reply and not the wait replies before it.
                TrackFtCloseState(data, responseMap);
            }

            if (cmd.CheckOk)
            {
                // FTCLOSE also accepts the card-payment-accepted code as success. For every
                // command the reply must be exactly one byte, so a two-byte reply starting with
                // 0x06 still fails.
                bool isExpectedSuccessResponse = isFtClose
                    ? data.Length == 1 && (data[0] == 0x06 || data[0] == LegacyFiskalConstants.FtCloseCodeCardPaymentAccepted)
                    : data.Length == 1 && data[0] == 0x06;

                if (!isExpectedSuccessResponse)
                {
                    // With a fail list the job is not closed here and the fail commands decide. If
                    // they finish without closing, processing goes on to PlaceInResponse and the
                    // next command.
                    if (FiskalProFunc.HasFailCommands(cmd))
                    {
                        await RunSubCommandsAsync(cmd.FailCommands, posProcessInfo, responseMap, context);
                        if (context.IsFinalized())
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Without a fail list a failed check closes the job. The reply text
                        // becomes the error, and the response map collected so far becomes the
                        // payload.
                        await context.CloseAfterFailAsync(
                            posProcessInfo,
                            context.GetResponseText(),
                            JsonConvert.SerializeObject(responseMap));
                        return;
                    }
                }
                else if (FiskalProFunc.HasSuccessCommands(cmd))
                {
                    // Runs only when the check passed and a success list exists. With no success
                    // list a passing command just continues.
                    await RunSubCommandsAsync(cmd.SuccessCommands, posProcessInfo, responseMap, context);
                    if (context.IsFinalized())
                    {
                        return;
                    }
                }
            }
            else if (cmd.CheckComplex)
            {
                // Each failing rule is handled in place. A warning is only recorded. A rule on a
                // command with fail branches just clears this flag. Otherwise the job is closed at
                // once and no later rule in the loop runs.
                bool isComplexCheckOK = true;

                // Byte rules read the raw reply, while string rules read the reply text split on
                // their separator.
                foreach (CommandRule rule in cmd.ComplexRules)
                {
                    switch (rule.Type)
                    {
                        case CommandRuleType.Byte:
                        {
                            // A missing ByteOptions or an index outside the reply closes the job
                            // with UNEXPECTED_INDEX_ERROR, which becomes FTCLOSE_PENDING_TIMEOUT
                            // for FTCLOSE. This happens whether or not the rule is a warning or
                            // the command has a fail list.
                            if (rule.ByteOptions == null || rule.ByteOptions.Index < 0 || rule.ByteOptions.Index >= data.Length)
                            {
                                await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, null, data, "UNEXPECTED_INDEX_ERROR");
                                isComplexCheckOK = false;
                                break;
                            }

                            // A non-empty ByteList is tested as a set. Otherwise only the single
                            // Byte value is compared.
                            if (rule.ByteOptions.ByteList != null && rule.ByteOptions.ByteList.Count > 0)
                            {
                                // A whitelist rule fails when the byte is missing from the list, a
                                // blacklist rule when it is present. Example: with whitelist
                                // {0x06, 0x15}, reply byte 0x15 passes and 0x30 fails.
                                if ((rule.IsWhitelist && !rule.ByteOptions.ByteList.Contains(data[rule.ByteOptions.Index])) ||
                                    (!rule.IsWhitelist && rule.ByteOptions.ByteList.Contains(data[rule.ByteOptions.Index])))
                                {
                                    if (rule.IsWarning)
                                    {
                                        HandleWarning(cmdStr, rule, context, null, data);
                                    }
                                    else if (FiskalProFunc.HasFailCommands(cmd))
                                    {
                                        // Only marks the failure. The fail list runs once all
                                        // rules have been checked.
                                        isComplexCheckOK = false;
                                    }
                                    else
                                    {
                                        // With no fail list the job closes now, reporting the
                                        // value chosen by the rule's report type.
                                        await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, null, data);
                                    }
                                }
                            }
                            else
                            {
                                // Applies the same whitelist or blacklist test against one
                                // expected byte instead of a list.
                                if ((rule.IsWhitelist && data[rule.ByteOptions.Index] != rule.ByteOptions.Byte) ||
                                    (!rule.IsWhitelist && data[rule.ByteOptions.Index] == rule.ByteOptions.Byte))
                                {
                                    if (rule.IsWarning)
                                    {
                                        HandleWarning(cmdStr, rule, context, null, data);
                                    }
                                    else if (FiskalProFunc.HasFailCommands(cmd))
                                    {
                                        isComplexCheckOK = false;
                                    }
                                    else
                                    {
                                        await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, null, data);
                                    }
                                }
                            }

                            break;
                        }
                        case CommandRuleType.String:
                        {
                            if (rule.StringOptions == null)
                            {
                                await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, null, data, "UNEXPECTED_INDEX_ERROR");
                                isComplexCheckOK = false;
                                break;
                            }

                            // Example: reply text "A;B;C" with separator ";" and Index 1 checks
                            // "B". Index 3 would be out of range.
                            string[] parts = context.GetResponseText().Split(rule.StringOptions.Separator);
                            // An out-of-range index closes the job with the index error, again
                            // whether or not the rule is a warning.
                            if (rule.StringOptions.Index < 0 || parts.Length <= rule.StringOptions.Index)
                            {
                                await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, parts, null, "UNEXPECTED_INDEX_ERROR");
                                isComplexCheckOK = false;
                                break;
                            }

                            if (rule.StringOptions.StringList != null && rule.StringOptions.StringList.Count > 0)
                            {
                                // Uses the same list semantics as byte rules, applied to the
                                // selected text part.
                                if ((rule.IsWhitelist && !rule.StringOptions.StringList.Contains(parts[rule.StringOptions.Index])) ||
                                    (!rule.IsWhitelist && rule.StringOptions.StringList.Contains(parts[rule.StringOptions.Index])))
                                {
                                    if (rule.IsWarning)
                                    {
                                        HandleWarning(cmdStr, rule, context, parts, data);
                                    }
                                    else if (FiskalProFunc.HasFailCommands(cmd))
                                    {
                                        isComplexCheckOK = false;
                                    }
                                    else
                                    {
                                        await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, parts, data);
                                    }
                                }
                            }
                            else
                            {
                                // String == is ordinal, so case and extra spaces make the values
                                // differ.
                                if ((rule.IsWhitelist && parts[rule.StringOptions.Index] != rule.StringOptions.String) ||
                                    (!rule.IsWhitelist && parts[rule.StringOptions.Index] == rule.StringOptions.String))
                                {
                                    if (rule.IsWarning)
                                    {
                                        HandleWarning(cmdStr, rule, context, parts, data);
                                    }
                                    else if (FiskalProFunc.HasFailCommands(cmd))
                                    {
                                        isComplexCheckOK = false;
                                    }
                                    else
                                    {
                                        await HandleErrorAsync(cmd, posProcessInfo, rule, responseMap, context, parts, data);
                                    }
                                }
                            }

                            break;
                        }
                    }

                    // A close inside HandleErrorAsync stops the remaining rules and the rest of
                    // this command.
                    if (context.IsFinalized())
                    {
                        return;
                    }
                }

                // With an empty rule list the flag stays true, so the success list runs. Warnings
                // also leave the flag true.
                if (isComplexCheckOK && FiskalProFunc.HasSuccessCommands(cmd))
                {
                    await RunSubCommandsAsync(cmd.SuccessCommands, posProcessInfo, responseMap, context);
                    if (context.IsFinalized())
                    {
                        return;
                    }
                }
                else if (!isComplexCheckOK && FiskalProFunc.HasFailCommands(cmd))
                {
                    // Reached only when a failing rule cleared the flag on a command that has a
                    // fail list.
                    await RunSubCommandsAsync(cmd.FailCommands, posProcessInfo, responseMap, context);
                    if (context.IsFinalized())
                    {
                        return;
                    }
                }
            }

            if (cmd.PlaceInResponse)
            {
                // PlaceAs replaces the command text as the key. A later command with the same key
                // overwrites the earlier value.
                responseMap[cmd.PlaceAs ?? cmd.Command] = context.GetResponseText();
            }
        }
        else
        {
            // Special commands are never sent. Only LOAD_VAT_RATES has an effect, and any other
            // special name is skipped without error.
            if (cmd.Command == "LOAD_VAT_RATES")
            {
                context.LoadVatRates();
            }
        }
    }

    /// <summary>
    /// The match is ordinal, so "ftclose" in lowercase is not treated as FTCLOSE.
    /// </summary>
    private static bool IsFtCloseCommand(CommandHolder cmd)
        => string.Equals(cmd.Command, "FTCLOSE", StringComparison.Ordinal);

    /// <summary>
    /// Counts as pending only when the reply is exactly one byte equal to the wait code. A longer
    /// reply ends polling.
    /// </summary>
    private static bool IsFtCloseStillPending(byte[] data)
        => data.Length == 1 && data[0] == LegacyFiskalConstants.FtCloseCodeWaitCardPayment;

    /// <summary>
    /// Sets the marker for a lone 0x06 and clears it for any other reply, so the map follows the
    /// most recent FTCLOSE.
    /// </summary>
    private static void TrackFtCloseState(
        byte[] data,
        Dictionary<string, string> responseMap)
    {
        if (data.Length == 1 && data[0] == 0x06)
        {
            responseMap[FtCloseAckPendingMarkerKey] = bool.TrueString;
            return;
        }

        responseMap.Remove(FtCloseAckPendingMarkerKey);
    }

    private static bool ShouldMapUnexpectedIndexToFtCloseTimeout(
        string errorCode,
        CommandHolder cmd)
    {
        return string.Equals(errorCode, "UNEXPECTED_INDEX_ERROR", StringComparison.Ordinal) &&
               IsFtCloseCommand(cmd);
    }

    /// <summary>
    /// For FTCLOSE an index error is reported as FTCLOSE_PENDING_TIMEOUT, for example when the
    /// reply after polling is too short for a byte rule. Other commands keep
    /// UNEXPECTED_INDEX_ERROR.
    /// </summary>
    private static string ResolveErrorCode(string errorCode, CommandHolder cmd)
    {
        if (!ShouldMapUnexpectedIndexToFtCloseTimeout(errorCode, cmd))
        {
            return errorCode;
        }

        return "FTCLOSE_PENDING_TIMEOUT";
    }

    /// <summary>
    /// ResponseData is the reply to check. TimedOut is true only when this method closed the job,
    /// and then ResponseData is empty.
    /// </summary>
    private readonly record struct FtCloseResolutionResult(byte[] ResponseData, bool TimedOut);

    /// <summary>
    /// Polls while the reply is the single wait code, passing a 300 ms interval to each receive, up
    /// to 600 000 ms measured from the start of polling. If the context becomes finalized
    /// meanwhile, the loop ends and returns the last wait reply with TimedOut false, and the
    /// caller's finalization check then stops processing.
    /// </summary>
    private async Task<FtCloseResolutionResult> ResolveFtCloseResponseAsync(
        CommandHolder cmd,
        byte[] initialData,
        LegacyFiskalCommandInterpreterContext context,
        PosProcessInfo posProcessInfo,
        Dictionary<string, string> responseMap)
    {
        byte[] data = initialData;
        if (!IsFtCloseStillPending(data))
        {
            return new FtCloseResolutionResult(data, false);
        }

        // Example: if each receive waits the full 300 ms, about 2000 polls fit before the timeout.
        const int ftCloseTimeoutMs = 600_000;
        const int pollIntervalMs = 300;
        DateTime startUtc = DateTime.UtcNow;

        while (!context.IsFinalized() && IsFtCloseStillPending(data))
        {
            // The limit is checked before each receive, so the last receive can end a little after
            // the limit.
            if ((DateTime.UtcNow - startUtc).TotalMilliseconds >= ftCloseTimeoutMs)
            {
                if (!context.IsFinalized())
                {
                    await context.CloseAfterFailAsync(
                        posProcessInfo,
                        "FTCLOSE_PENDING_TIMEOUT",
                        JsonConvert.SerializeObject(responseMap));
                }

                return new FtCloseResolutionResult(Array.Empty<byte>(), true);
            }

            data = context.ReceiveResponseData(pollIntervalMs, cmd.ShouldLog, cmd.IsLast);
        }

        return new FtCloseResolutionResult(data, false);
    }

    /// <summary>
    /// Replaces each [[VAT:ratio]] tag with the VAT code mapped to that decimal ratio. Example:
    /// "[[VAT:21.00]]" parses to 21.00m, which equals key 21m, so with map {21 → 3} the tag becomes
    /// "3". A tag whose ratio does not parse or is unmapped stays unchanged.
    /// </summary>
    private static string ResolveCommandTemplate(
        CommandHolder cmd,
        Dictionary<decimal, int> vatRatesMap)
    {
        string commandString = cmd.Command;
        if (!cmd.HasTemplate)
        {
            return commandString;
        }

        // The pattern also accepts an empty ratio or several dots. Those values fail to parse and
        // are skipped.
        var regex = new Regex("\\[\\[VAT:([0-9]*[\\.]*[0-9]*)\\]\\]", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        foreach (Match match in regex.Matches(commandString))
        {
            GroupCollection captures = match.Groups;
            if (decimal.TryParse(captures[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal vatRatio))
            {
                if (vatRatesMap.TryGetValue(vatRatio, out int vatRate))
                {
                    // Replace swaps every copy of the same tag at once, so repeated tags are all
                    // filled on the first match.
                    commandString = commandString.Replace(captures[0].Value, vatRate.ToString());
                }
            }
        }

        return commandString;
    }

    /// <summary>
    /// Records a warning keyed by the sent command text, and the job keeps running. A later warning
    /// for the same command string overwrites the earlier one.
    /// </summary>
    private void HandleWarning(
        string cmdStr,
        CommandRule rule,
        LegacyFiskalCommandInterpreterContext context,
        string[]? parts,
        byte[]? data)
    {
        Dictionary<string, string> warnings = context.EnsureWarningStore();

        switch (rule.ReportType)
        {
            case CommandRuleReportType.Index:
                // Only string rules pass parts, so its presence selects the text path. Byte rules
                // reach the data branch.
                if (parts != null)
                {
                    // An unusable index records nothing rather than closing the job.
                    if (rule.StringOptions == null || rule.StringOptions.Index < 0 || rule.StringOptions.Index >= parts.Length)
                    {
                        return;
                    }

                    warnings[cmdStr] = parts[rule.StringOptions.Index];
                }
                else if (data != null)
                {
                    if (rule.ByteOptions == null || rule.ByteOptions.Index < 0 || rule.ByteOptions.Index >= data.Length)
                    {
                        return;
                    }

                    // Stays empty if IndexReportType matches none of the cases.
                    string indexValue = string.Empty;
                    switch (rule.IndexReportType)
                    {
                        case CommandRuleIndexReportType.Byte:
                            indexValue = data[rule.ByteOptions.Index].ToString();
                            break;
                        case CommandRuleIndexReportType.Hex:
                            indexValue = data[rule.ByteOptions.Index].ToString("X");
                            break;
                        case CommandRuleIndexReportType.Ascii:
                            // Decodes the single byte as one character using code page 1250.
                            indexValue = Encoding.GetEncoding(1250).GetString(new[] { data[rule.ByteOptions.Index] });
                            break;
                    }

                    warnings[cmdStr] = indexValue;
                }

                break;

            case CommandRuleReportType.Code:
                // Reports the rule's fixed ErrorCode instead of any part of the reply.
                warnings[cmdStr] = rule.ErrorCode!;
                break;

            case CommandRuleReportType.String:
                warnings[cmdStr] = context.GetResponseText();
                break;
        }
    }

    /// <summary>
    /// Closes the job with a reason picked by the rule: a custom code first, then the selected text
    /// part or byte, the rule's ErrorCode, or the full reply text. The payload is the current
    /// response map serialized as JSON.
    /// </summary>
    private async Task HandleErrorAsync(
        CommandHolder cmd,
        PosProcessInfo posProcessInfo,
        CommandRule rule,
        Dictionary<string, string> responseMap,
        LegacyFiskalCommandInterpreterContext context,
        string[]? parts,
        byte[]? data,
        string? customError = null)
    {
        // Custom codes come from index validation in HandleCommandAsync and take precedence over
        // the report type.
        if (customError != null)
        {
            string resolvedCustomError = ResolveErrorCode(customError, cmd);
            await context.CloseAfterFailAsync(posProcessInfo, resolvedCustomError, JsonConvert.SerializeObject(responseMap));
            return;
        }

        switch (rule.ReportType)
        {
            case CommandRuleReportType.Index:
                if (parts != null)
                {
                    if (rule.StringOptions == null || rule.StringOptions.Index < 0 || rule.StringOptions.Index >= parts.Length)
                    {
                        await context.CloseAfterFailAsync(
                            posProcessInfo,
                            ResolveErrorCode("UNEXPECTED_INDEX_ERROR", cmd),
                            JsonConvert.SerializeObject(responseMap));
                        return;
                    }

                    await context.CloseAfterFailAsync(
                        posProcessInfo,
                        parts[rule.StringOptions.Index],
                        JsonConvert.SerializeObject(responseMap));
                }
                else if (data != null)
                {
                    if (rule.ByteOptions == null || rule.ByteOptions.Index < 0 || rule.ByteOptions.Index >= data.Length)
                    {
                        await context.CloseAfterFailAsync(
                            posProcessInfo,
                            ResolveErrorCode("UNEXPECTED_INDEX_ERROR", cmd),
                            JsonConvert.SerializeObject(responseMap));
                        return;
                    }

                    // Formats the byte as in HandleWarning: decimal, uppercase hex without padding
                    // (10 becomes "A"), or one code page 1250 character.
                    string indexValue = string.Empty;
                    switch (rule.IndexReportType)
                    {
                        case CommandRuleIndexReportType.Byte:
                            indexValue = data[rule.ByteOptions.Index].ToString();
                            break;
                        case CommandRuleIndexReportType.Hex:
                            indexValue = data[rule.ByteOptions.Index].ToString("X");
                            break;
                        case CommandRuleIndexReportType.Ascii:
                            indexValue = Encoding.GetEncoding(1250).GetString(new[] { data[rule.ByteOptions.Index] });
                            break;
                    }

                    await context.CloseAfterFailAsync(posProcessInfo, indexValue, JsonConvert.SerializeObject(responseMap));
                }

                break;

            case CommandRuleReportType.Code:
                await context.CloseAfterFailAsync(posProcessInfo, rule.ErrorCode!, JsonConvert.SerializeObject(responseMap));
                break;

            case CommandRuleReportType.String:
                await context.CloseAfterFailAsync(posProcessInfo, context.GetResponseText(), JsonConvert.SerializeObject(responseMap));
                break;
        }
    }
}

/// <summary>
/// Gives the interpreter everything it needs from its host as delegates, so the interpreter holds
/// no connection or job state itself.
/// </summary>
internal sealed class LegacyFiskalCommandInterpreterContext
{
    internal required Func<CommandHolder, string, byte[]> ExecuteCommand { get; init; }
    internal required Func<int, bool, bool, byte[]> ReceiveResponseData { get; init; }
    internal required Func<string> GetResponseText { get; init; }
    internal required Action LoadVatRates { get; init; }
    internal required Dictionary<decimal, int> VatRatesMap { get; init; }
    internal required Func<bool> IsFinalized { get; init; }
    internal required Func<Dictionary<string, string>> EnsureWarningStore { get; init; }
    internal required Func<PosProcessInfo, string, string, Task> CloseAfterFailAsync { get; init; }
}
