namespace TA.Services.Interfaces.LifeTimeControlling
{
    public interface IRestartAgentService
    {
        void RestartAgentNow();
    }

    public interface IApplicationStarter
    {
        void StartApplication(string newExecPath, bool needCheckProcess);
        void StartApplicationWithArgs(string newExecPath, string[] args, bool needCheckProcess);
    }

    /// <summary>
    /// What the UI shows while the agent restarts.
    /// </summary>
    public interface IUiConnector
    {
        void OnStartRestartOperation();
        void OnExceptionWhenRestart();
    }
}
