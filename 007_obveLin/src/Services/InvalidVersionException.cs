/*
 * Exception for a configuration version outside the supported range, naming the latest available
 * version.
 */
using obveLin.Models;
using System;

namespace obveLin.Services;
public class InvalidVersionException : Exception
{
    public InvalidVersionException(int version) : base($"Invalid configuration version: {version}. Latest version available is {MountsConfiguration.LatestVersion}")
    {
    }
}
