using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.TPS.Common.Configuration
{
  /// <summary>
  /// Collects the conditions a printer reports and keeps the most severe level seen among them; +
  /// changes instances in place.
  /// </summary>
  public class InternalPrinterStatus
  {
    public enum StatusType
    {
      Ready,
      PrintingBatch,
      BackingLabel,
      Cutting,
      FormFeed,
      WaitingForPrintKey,
      WaitingToTakeLabel,
      Imaging,
      PrintHeadOverheat,
      PrintHeadError,
      SteppingMotorOverheat,
      CutterJam,
      InsufficientMemory,
      MemoryConfigurationError,
      PrintHeadOpen,
      PaperJam,
      RibbonJam,
      OutOfPaper,
      OutOfRibbon,
      Paused,
      SyntaxError,
      DuplicateName,
      NameNotFound,
      AutoSenseFailure,
      ExcessiveMediaFeeding,
      // States the printer languages report beyond the ones above.
      PauseError,
      PowerUp,
      InsertLabel,
      LowBattery,
      WaitingToCut,
      WaitingToPeel,
      SlowPrinting,
      NeedToCalibratePrinter,
      CarriageError,
      JobSuspended,
      Label,
      WaitingToRemoveLabel,
      PartialPrintDone,
      USBFull,
      Suspended,
      BufferFull,
      Ribbon,
      RSRDataExist,
      Reset,
      Zebra_FontsCannotBeRotatedFromDRAM,
      // The same states under the names the printer languages use.
      OK = Ready,
      Busy = PrintingBatch,
      Printing = PrintingBatch,
      PaperJammedOrSensor = PaperJam,
      PaperOut = OutOfPaper,
      LabelEmpty = OutOfPaper,
      Pause = Paused,
      CoverOpen = PrintHeadOpen,
      HeadUp = PrintHeadOpen,
      CutterError = CutterJam,
      PrinterOverHeat = PrintHeadOverheat
    }

    public enum StatusLevel
    {
      Unknown,
      Normal,
      Waiting,
      Error,
      OK = Normal,
      Ready = Normal
    }

    // The HashSet of status types.
    public HashSet<StatusType> Status { get; private set; } = new HashSet<StatusType>();

    // The status level.
    private StatusLevel _level;

    /// <summary>
    /// The <seealso cref="StatusLevel"/> of this instance.
    /// </summary>
    public StatusLevel Level
    {
      get
      {
        return _level;
      }
      // Level only rises, from Normal to Waiting to Error, and a lower value never replaces a
      // higher one. For example, setting Normal after Waiting keeps Waiting.
      set
      {
        switch (value)
        {
          // Unknown is ignored, so this setter can never lower or reset the level.
          case StatusLevel.Unknown:
            break;
          case StatusLevel.Normal:
            {
              if (_level != StatusLevel.Error && _level != StatusLevel.Waiting)
                _level = StatusLevel.Normal;
              break;
            }
          case StatusLevel.Waiting:
            {
              if (_level != StatusLevel.Error)
                _level = StatusLevel.Waiting;
              break;
            }
          case StatusLevel.Error:
            {
              _level = StatusLevel.Error;
              break;
            }
        }
      }
    }

    /// <summary>
    /// Combines an <seealso cref="InternalPrinterStatus"/> object with a <seealso cref="StatusType"/> to produce an updated InternalPrinterStatus object.
    /// </summary>
    /// <param name="internalStatus">The <seealso cref="InternalPrinterStatus"/> object being updated.</param>
    /// <param name="toAdd">The <seealso cref="StatusType"/> to combine with the <seealso cref="InternalPrinterStatus"/>.</param>
    /// <returns>Updated instance.</returns>
    public static InternalPrinterStatus operator +(InternalPrinterStatus internalStatus, StatusType toAdd)
    {
      // Add exits with false if the value already exists in the hash.
      if (!internalStatus.Status.Add(toAdd))
      {
        // A duplicate type leaves both the set and the level untouched.
        return internalStatus;
      }

      // Types not listed below are still recorded in Status but leave Level unchanged.
      switch (toAdd)
      {
        case StatusType.Ready:
        case StatusType.PrintingBatch:
        case StatusType.BackingLabel:
        case StatusType.Cutting:
        case StatusType.FormFeed:
        case StatusType.Imaging:
          internalStatus.Level = StatusLevel.Normal;
          break;
        case StatusType.WaitingForPrintKey:
        case StatusType.WaitingToTakeLabel:
        case StatusType.Paused:
          internalStatus.Level = StatusLevel.Waiting;
          break;
        case StatusType.PrintHeadOverheat:
        case StatusType.PrintHeadError:
        case StatusType.SteppingMotorOverheat:
        case StatusType.CutterJam:
        case StatusType.InsufficientMemory:
        case StatusType.MemoryConfigurationError:
        case StatusType.PrintHeadOpen:
        case StatusType.PaperJam:
        case StatusType.RibbonJam:
        case StatusType.OutOfPaper:
        case StatusType.OutOfRibbon:
        case StatusType.SyntaxError:
        case StatusType.DuplicateName:
        case StatusType.NameNotFound:
        case StatusType.AutoSenseFailure:
        case StatusType.ExcessiveMediaFeeding:
          internalStatus.Level = StatusLevel.Error;
          break;
      }

      // The caller's own object is returned and modified. A null status throws
      // NullReferenceException.
      return internalStatus;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      InternalPrinterStatus c = obj as InternalPrinterStatus;
      if (c == null)
      {
        return false;
      }

      return this == c;
    }

    /// <summary>
    /// Two statuses are equal when their levels match and their sets hold the same types, in any
    /// order. Two nulls are equal.
    /// </summary>
    public static bool operator ==(InternalPrinterStatus a, InternalPrinterStatus b)
    {
      // Check reference equality http://stackoverflow.com/a/509431/4113251
      if (Object.ReferenceEquals(a, b))
      {
        return true;
      }

      // Check if either is null
      if (((object)a == null) || ((object)b == null))
      {
        return false;
      }

      // Test level
      if (a.Level != b.Level)
      {
        return false;
      }

      // Test number of status types
      if (a.Status.Count() != b.Status.Count())
      {
        return false;
      }

      // Compare A
      if (a.Status.Except(b.Status).ToList().Any())
      {
        return false;
      }

      // Compare B
      if (b.Status.Except(a.Status).ToList().Any())
      {
        return false;
      }

      return true;
    }

    public static bool operator !=(InternalPrinterStatus a, InternalPrinterStatus b)
    {
      return !(a == b);
    }

    /// <summary>
    /// The hash changes whenever + or Level changes the instance, so do not modify an instance
    /// while it is a key in a hashed collection.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 757602046;
      hash = hash * 31 + Level.GetHashCode();
      foreach (var item in Status)
      {
        // Hash needs to be the same regardless of iteration order, so just add all of them up.
        hash += item.GetHashCode();
      }

      return hash;
    }

    public override string ToString()
    {
      // Produces text such as "[Error] PaperJam OutOfPaper". Types appear in the set's enumeration
      // order.
      string message = "[" + Level.ToString() + "]";
      foreach (StatusType item in Status)
      {
        message += " " + item.ToString();
      }
      return message;
    }
  }
}
