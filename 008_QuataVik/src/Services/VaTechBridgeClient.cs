using System.Diagnostics;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Asks the VaTech bridge program ("Local:VaTechBridgeExePath") for the patient of an image: the
/// program runs in the bridge work folder with the file name as its argument and answers with JSON
/// that holds the patient's personal id.
/// </summary>
internal sealed class VaTechBridgeClient
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    private readonly IAppConfig _appConfig;

    public VaTechBridgeClient(IAppConfig appConfig)
    {
        _appConfig = appConfig;
    }

    internal sealed record BridgeResult(bool Success, string? PersonalId, string? ResponseJson, string? Error);

    public async Task<BridgeResult> TryResolvePersonalIdAsync(string fileName, CancellationToken token)
    {
        var exePath = _appConfig.Get<string>("Local:VaTechBridgeExePath");
        if (string.IsNullOrWhiteSpace(exePath) || !File.Exists(exePath))
        {
            return new BridgeResult(false, null, null, "The VaTech bridge is not installed.");
        }

        var workDir = _appConfig.Get<string>("Local:VaTechBridgeWorkDir");
        var start = new ProcessStartInfo(exePath)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = string.IsNullOrWhiteSpace(workDir) ? Path.GetDirectoryName(exePath)! : workDir,
        };
        start.ArgumentList.Add(fileName);

        using var process = Process.Start(start);
        if (process is null)
        {
            return new BridgeResult(false, null, null, "The VaTech bridge did not start.");
        }

        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(Timeout);
        string output;
        try
        {
            output = await process.StandardOutput.ReadToEndAsync(timeout.Token).ConfigureAwait(false);
            await process.WaitForExitAsync(timeout.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (!token.IsCancellationRequested)
        {
            process.Kill(entireProcessTree: true);
            return new BridgeResult(false, null, null, "The VaTech bridge did not answer in time.");
        }

        if (process.ExitCode != 0)
        {
            return new BridgeResult(false, null, output, $"The VaTech bridge failed with exit code {process.ExitCode}.");
        }

        try
        {
            var json = JObject.Parse(output);
            var personalId = (string?)(json["personalId"] ?? json["PersonalId"]);
            return string.IsNullOrWhiteSpace(personalId)
                ? new BridgeResult(false, null, output, "The VaTech bridge found no patient.")
                : new BridgeResult(true, personalId.Trim(), output, null);
        }
        catch (Newtonsoft.Json.JsonException ex)
        {
            return new BridgeResult(false, null, output, "The VaTech bridge answer is not JSON: " + ex.Message);
        }
    }
}
