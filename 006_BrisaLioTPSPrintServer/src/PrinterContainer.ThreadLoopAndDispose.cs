using System;
using System.Threading;

namespace BrisaLio.TPS.PrintServer
{
  /// <summary>
  /// The writer thread's loop and the teardown of a printer container.
  /// </summary>
  internal abstract partial class PrinterContainer<T, J>
  {
    private void _ThreadProc(ManualResetEventSlim _waitHandle)
    {
      _waitHandle.Set();
      // The printer is connected once at start; an Offline printer is tried again before each job.
      _TryInitilizePrinter();
      while (_ProcessPrintQueue())
      {
        // process print queue
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (_disposed)
        return;
      _disposed = true;
      Interlocked.Exchange(ref _threadStatus, THREAD_DONE);
      lock (_sync)
      {
        Monitor.PulseAll(_sync);
      }
      lock (_readSync)
      {
        Monitor.PulseAll(_readSync);
      }
      if (disposing)
      {
        if (!object.Equals(_printer, default(T)))
          _printer.Dispose();
        if (_printerThread != null && _printerThread != Thread.CurrentThread)
          _printerThread.Join(5000);
        if (_printerThreadReader != null && _printerThreadReader != Thread.CurrentThread)
          _printerThreadReader.Join(5000);
      }
    }
  }
}
