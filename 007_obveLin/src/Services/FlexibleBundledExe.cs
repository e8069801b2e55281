/*
 * A bundled executable, found through the base class with the "bin" argument, whose start info
 * also gets the environment variables from EnvVarsDictionary.
 */
using System.Diagnostics;

namespace obveLin.Services;

public class FlexibleBundledExe : AppBundleBundledExecutableInvokable
{
    public Dictionary<string, string> EnvVarsDictionary { get; set; }

    public FlexibleBundledExe(
        string exeName,
        Dictionary<string, string> envVars) : base(
        exeName,
        "bin")
    {
        EnvVarsDictionary = envVars;
    }

    public override ProcessStartInfo DefaultStartInfo()
    {
        ProcessStartInfo startInfo = base.DefaultStartInfo();

        // Entries are copied on every call over the base defaults; a matching key replaces the
        // default value.
        foreach (string key in EnvVarsDictionary.Keys)
        {
            startInfo.EnvironmentVariables[key] = EnvVarsDictionary[key];
        }

        return startInfo;
    }
}
