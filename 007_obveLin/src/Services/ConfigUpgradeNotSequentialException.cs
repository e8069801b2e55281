/*
 * Exception for an upgrade step whose previous config version is not exactly one below the target
 * version.
 */
using System;

namespace obveLin.Services;
public class ConfigUpgradeNotSequentialException : Exception
{
    public ConfigUpgradeNotSequentialException(int fromVersion, int toVersion) : base($"Configuration upgrade is not sequential. Attempted to upgrade from version {fromVersion} to version {toVersion}")
    {
    }
}
