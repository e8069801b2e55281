/*
 * Base for the platform starters: both public entry points call the abstract StartApp and differ
 * only in passing null or the given arguments, and derived classes may call CheckProcess on the
 * process they start.
 */
using System;
using System.Diagnostics;
using System.Threading;
using TA.Services.Interfaces.LifeTimeControlling;

namespace TA.Services.LifeTimeControlling
{
    public abstract class BaseApplicationStarter : IApplicationStarter
    {
        public void StartApplication(string newExecPath, bool needCheckProcess)
        {
            StartApp(newExecPath, null, needCheckProcess);
        }

        public void StartApplicationWithArgs(string newExecPath, string[] args, bool needCheckProcess)
        {
            StartApp(newExecPath, args, needCheckProcess);
        }

        protected void CheckProcess(Process proc)
        {
            // The child gets 100 ms. A process that has exited by then raises an exception
            // carrying its exit code, while one that exits later passes.
            Thread.Sleep(100);
            if (proc.HasExited)
            {
                throw new Exception($"Запущенный процесс завершился с кодом {proc.ExitCode}");
            }
        }

        protected abstract void StartApp(string execPath, string[] args, bool needCheckProcess = false);

    }
}
