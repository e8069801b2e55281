/*
 * Names the possible activity states as an int-backed enum, one value per kind of work.
 */
using Avalonia.Platform.Storage;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.IO.Compression;

namespace MinIOS3
{
  public enum Status : int
  {
    /// <summary>
    /// Ready is 0, the default, so an unassigned Status reads as Ready.
    /// </summary>
    Ready,
    Listing,
    Scanning,
    Uploading,
    Downloading,
    Deleting,
    Watching,
  }
}
