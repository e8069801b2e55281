/*
 * Event payload that hands one InternalPingResults to OnPingResult listeners, exposing it
 * read-only through InternalPingResult.
 */
using System;

namespace BrisaLio.TPS.PrintServer
{
  internal class InternalPingResultEventArgs : EventArgs
  {
    private InternalPingResults Result;
    public InternalPingResultEventArgs(InternalPingResults result)
    {
      Result = result;
    }

    public InternalPingResults InternalPingResult
    {
      get { return Result; }
    }
  }
}
