/*
 * Names the Linux launch script as the executable under the home folder.
 */
namespace CommonInfoProvider.Linux;

public sealed class CommonInfoLinux : Abstractions.CommonInfoBase {
    protected override string ExecFileName => "BelsaNiaLaunch.sh";
}
