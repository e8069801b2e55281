/*
 * Exception for a configuration whose upgrade stopped short, naming both versions and the latest
 * supported version.
 */
using obveLin.Models;
using System;

namespace obveLin.Services;
public class ConfigUpgradeFailedException : Exception
{
    public ConfigUpgradeFailedException(int fromVersion, int toVersion) : base($"Failed to upgrade configuration from version {fromVersion} to version {toVersion}. Latest version is {MountsConfiguration.LatestVersion}")
    {
    }
}
