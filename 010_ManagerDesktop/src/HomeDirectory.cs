/*
 * Binds the macOS Foundation function NSHomeDirectory through P/Invoke to get the user's home
 * directory.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagerDesktop
{
  public static class HomeDirectory
  {
    #region Public methods

    /// <summary>
    /// Returns a raw NSString object pointer, not a .NET string, so callers must convert it.
    /// </summary>
    [DllImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "NSHomeDirectory")]
    public static extern nint NSHomeDirectory();
    #endregion
  }
}
