using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Runtime;

/// <summary>
/// Implementation seam for starting related processes. Leaf-companion of
/// <see cref="IProcessRunner"/> — intentionally does not touch WPF, Avalonia,
/// or NLog panels. Callers translate codes into UI.
/// </summary>
internal sealed class ProcessRunner : IProcessRunner
{
    private static readonly QuataVik.Services.Logging.FastLog Log
        = QuataVik.Services.Logging.FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    /// <summary>Windows error code for "Requires elevation".</summary>
    private const int ErrorElevationRequired = 740;
    /// <summary>Windows error code for "%1 is not a valid Win32 application" (wrong image type, e.g. 32/64 mismatch).</summary>
    private const int ErrorBadExeFormat = 193;

    public bool TryStart(ProcessStartRequest request)
    {
        // Drops the failure kind and detail. Use TryStartWithResult when the caller must explain a
        // failure.
        return TryStartWithResult(request).Started;
    }

    public ProcessStartResult TryStartWithResult(ProcessStartRequest request)
    {
        // A rooted path that does not exist is rejected before Process.Start. It yields
        // FileNotFound with no native error code.
        if (TryPreflightFileNotFound(request, out ProcessStartResult preflightResult))
        {
            Log.Error("Process start aborted: target executable not found. file='{FileName}'", request.FileName);
            return preflightResult;
        }

        try
        {
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = request.FileName,
                Arguments = request.Arguments ?? string.Empty
            };

            // Only use "runas" when the caller explicitly opts in.
            if (request.RunAsAdministrator)
            {
                // Verb is honoured only when UseShellExecute is on, so both are set together.
                psi.UseShellExecute = true;
                psi.Verb = "runas";
            }

            // A blank working directory is left unset, and the child starts in the current
            // directory.
            if (!string.IsNullOrWhiteSpace(request.WorkingDirectory))
            {
                psi.WorkingDirectory = request.WorkingDirectory!;
            }

            try
            {
                Process.Start(psi);
                // Started only means the start call returned. The child is not waited on and its
                // exit status is not checked.
                return new ProcessStartResult(
                    Started: true,
                    FailureKind: ProcessStartFailureKind.None,
                    NativeErrorCode: null,
                    Detail: null);
            }
            catch (Win32Exception win32) when (CanRetryThroughShell(win32, psi))
            {
                // Fall back for ERROR_BAD_EXE_FORMAT and ERROR_ELEVATION_REQUIRED by
                // retrying through the shell when UseShellExecute was off.
                // Verb="runas" is added only for elevation failures so the normal
                // fallback does not change behavior.
                StartThroughShell(psi, win32.NativeErrorCode);
                // The shell retry reports plain success. The original native code appears only in
                // the log.
                return new ProcessStartResult(
                    Started: true,
                    FailureKind: ProcessStartFailureKind.None,
                    NativeErrorCode: null,
                    Detail: null);
            }
        }
        catch (Win32Exception win32)
        {
            // This catch also receives exceptions from the shell retry. Declining the retry's
            // elevation prompt is therefore classified here, not reported as started.
            ProcessStartResult failure = ClassifyWin32Failure(win32);
            Log.Error(win32, "Process start failed for '{FileName}'. kind={FailureKind} nativeCode={NativeErrorCode}",
                request.FileName, failure.FailureKind, failure.NativeErrorCode);
            return failure;
        }
        catch (Exception ex)
        {
            // Non-Win32 failures map to Unknown with the exception message as detail. An example
            // is the InvalidOperationException thrown for an empty FileName.
            Log.Error(ex, "Process start failed for '{FileName}'", request.FileName);
            return new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.Unknown,
                NativeErrorCode: null,
                Detail: ex.Message);
        }
    }

    /// <summary>
    /// Checks whether the request targets an absolute path that does not exist.
    /// Only rooted paths are validated — PATH-resolved tool names are intentionally
    /// passed through.
    /// </summary>
    private static bool TryPreflightFileNotFound(ProcessStartRequest request, out ProcessStartResult result)
    {
        // The out value is meaningful only when true is returned.
        result = null!;
        string? candidate = request.FileName;
        if (string.IsNullOrWhiteSpace(candidate)) return false;
        if (!Path.IsPathRooted(candidate)) return false;
        if (File.Exists(candidate)) return false;

        result = new ProcessStartResult(
            Started: false,
            FailureKind: ProcessStartFailureKind.FileNotFound,
            NativeErrorCode: null,
            Detail: $"Executable file not found: {candidate}");
        return true;
    }

    private static bool CanRetryThroughShell(Win32Exception exception, ProcessStartInfo psi)
    {
        // A retry applies only when shell execution was off. RunAsAdministrator already turns it
        // on, so those failures go straight to classification.
        return OperatingSystem.IsWindows()
               && !psi.UseShellExecute
               && exception.NativeErrorCode is ErrorBadExeFormat or ErrorElevationRequired;
    }

    private static void StartThroughShell(ProcessStartInfo psi, int nativeErrorCode)
    {
        Log.Info("Retrying process start through the shell. file='{FileName}' nativeCode={NativeErrorCode}",
            psi.FileName, nativeErrorCode);
        // This mutates the caller's psi, and the same instance is passed to Process.Start again.
        psi.UseShellExecute = true;
        if (nativeErrorCode == ErrorElevationRequired)
        {
            psi.Verb = "runas";
        }
        Process.Start(psi);
    }

    private static ProcessStartResult ClassifyWin32Failure(Win32Exception exception)
    {
        int native = exception.NativeErrorCode;
        // Codes 740 and 193 reach this switch only when no retry applied, for example off Windows
        // or with shell execution already on. 193 then falls to Unknown.
        return native switch
        {
            // 2 = ERROR_FILE_NOT_FOUND, 3 = ERROR_PATH_NOT_FOUND.
            2 or 3 => new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.FileNotFound,
                NativeErrorCode: native,
                Detail: exception.Message),

            // 740 = ERROR_ELEVATION_REQUIRED. Caller set RunAsAdministrator = false.
            740 => new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.RequiresElevation,
                NativeErrorCode: native,
                Detail: exception.Message),

            // 5 = ERROR_ACCESS_DENIED. Typical when UseShellExecute is false on a
            // UAC-protected path without Verb=runas, or when the user has ACLs against us.
            5 => new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.AccessDenied,
                NativeErrorCode: native,
                Detail: exception.Message),

            // 1223 = ERROR_CANCELLED. User clicked "No" on the UAC dialog.
            1223 => new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.UserCanceledElevation,
                NativeErrorCode: native,
                Detail: exception.Message),

            _ => new ProcessStartResult(
                Started: false,
                FailureKind: ProcessStartFailureKind.Unknown,
                NativeErrorCode: native,
                Detail: exception.Message),
        };
    }
}
