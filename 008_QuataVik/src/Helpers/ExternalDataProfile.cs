/*
 * A plain settings holder with no behavior. Every member is a nullable auto-property, so any value
 * that is never set stays null, and code reading it must handle that case.
 */
using System;

namespace QuataVik.Helpers;


public class ExternalDataProfile
{
    public Guid? IdExternalDataProfile { get; set; }
    public string? AccessKey { get; set; }
    public string? SecretKey { get; set; }
    public string? Bucket { get; set; }
    public string? Path { get; set; }
    public string? BucketPath { get; set; }
    public string? DeviceType { get; set; }
    public string? SyncRole { get; set; }
    public string? SourceRights { get; set; }
    public string? TargetRights { get; set; }
    public string? FileMask { get; set; }
    public string? FileExclude { get; set; }
}
