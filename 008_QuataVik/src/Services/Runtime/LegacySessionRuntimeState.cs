using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

/// <summary>
/// State of the legacy session for the app's lifetime: the parsed start values, the mode running,
/// and the init state that commands wait on.
/// </summary>
internal sealed class LegacySessionRuntimeState : ILegacySessionRuntimeState
{
    private readonly object _gate = new();
    private TaskCompletionSource<bool> _initCompletion = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private LegacyInitState _initState = LegacyInitState.NotStarted;

    public string MainPath { get; set; } = AppContext.BaseDirectory;
    public string AppLanguage { get; set; } = "cs";
    public string MainServer { get; set; } = string.Empty;
    public bool LocalResources { get; set; } = true;
    public ModeFlag ExecMode { get; set; }
    public ReturnValueFlag ReturnValue { get; set; }
    public bool AppLog { get; set; }
    public bool UpdateAvailable { get; set; }
    public bool SuppressUpdateForManual { get; set; }
    public bool ForceUiVisibleForManual { get; set; }
    public bool ScanHeaderActive { get; set; }
    public string? ScanHeaderPreviousMessage { get; set; }
    public SemaphoreSlim ManualCommandGate { get; } = new(1, 1);

    public LegacyInitState InitState
    {
        get
        {
            lock (_gate)
            {
                return _initState;
            }
        }
    }

    public bool InitStarted => InitState != LegacyInitState.NotStarted;

    /// <summary>
    /// True for the first caller only, or again once init failed (a new command retries it); init
    /// then counts as in progress.
    /// </summary>
    public bool TryBeginInit()
    {
        lock (_gate)
        {
            if (_initState is not (LegacyInitState.NotStarted or LegacyInitState.Failed))
            {
                return false;
            }

            if (_initCompletion.Task.IsCompleted)
            {
                _initCompletion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            _initState = LegacyInitState.InProgress;
            return true;
        }
    }

    public void MarkInitCompleted(bool success)
    {
        TaskCompletionSource<bool> completion;
        lock (_gate)
        {
            _initState = success ? LegacyInitState.Succeeded : LegacyInitState.Failed;
            completion = _initCompletion;
        }

        completion.TrySetResult(success);
    }

    /// <summary>Completes with the init outcome, at once when init already ended.</summary>
    public Task<bool> WaitForInitAsync()
    {
        lock (_gate)
        {
            return _initCompletion.Task;
        }
    }

    /// <summary>Back to the state before init, so a new window can init again.</summary>
    public void ResetCoreState()
    {
        lock (_gate)
        {
            _initState = LegacyInitState.NotStarted;
            if (_initCompletion.Task.IsCompleted)
            {
                _initCompletion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }

        ExecMode = default;
        ReturnValue = default;
        ScanHeaderActive = false;
        ScanHeaderPreviousMessage = null;
    }
}
