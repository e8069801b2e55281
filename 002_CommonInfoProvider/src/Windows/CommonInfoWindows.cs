/*
 * Uses the shared Windows executable file name for the executable path.
 */
using TA.Constants.Windows;

namespace CommonInfoProvider.Windows;

public sealed class CommonInfoWindows : Abstractions.CommonInfoBase {
    protected override string ExecFileName => FileNames.ExecutableFileName;
}
