/*
 * Two exception types each pass their message to Exception and keep one extra read-only value, set
 * once in the constructor: the overlapping mount path or the taken drive letter.
 */
using System;

namespace obveLin.Services;

public class MountOverlapException : Exception
{
    public readonly string OverlappingMountPath;
    public MountOverlapException(string s, string overlappingMountPath) : base(s) { OverlappingMountPath = overlappingMountPath; }
}

public class DriveLetterTakenException : Exception
{
    public readonly char DriveLetter;
    public DriveLetterTakenException(string message, char driveLetter) : base(message) { DriveLetter = driveLetter; }
}
