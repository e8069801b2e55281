/*
 * Describes one segment of a recording by start and end time, stream type number and file name.
 * Only the two times raise change notifications, and ToString shows just the start time.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace ZenbeTra.Models {
  public class RecordPart : ReactiveObject {
    [Reactive]
    public DateTime StartTime {
      get;
      set;
    }
    [Reactive]
    public DateTime EndTime {
      get;
      set;
    }
    public int StreamType {
      get;
      set;
    }
    public string Filename {
      get;
      set;
    }

    public override string ToString() {
      return $"{nameof(StartTime)}:{StartTime}";
    }
  }

}
