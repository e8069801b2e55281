/*
 * Exception for a configuration version that has no upgrade route to the requested type.
 */
using System;

namespace obveLin.Services;
public class InvalidUpgradePathException : Exception
{
    public InvalidUpgradePathException(int version) : base($"Invalid upgrade path for configuration version: {version}.")
    {
    }
}
