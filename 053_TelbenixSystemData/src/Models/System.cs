using ByteSizeLib;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Support;
using Telbenix.SystemData.Abstractions.System;

namespace Telbenix.SystemData.Models.System
{
    public class OSData : IOSData
    {
        public string Name { get; set; }
        public string Architecture { get; set; }
        public bool? IsServer { get; set; }
        public SystemType SystemType { get; set; }
        public IVersionInfo Version { get; set; }
        public string ProductId { get; set; }
        public CompatibilityMode CompatibilityMode { get; set; }

        public override string ToString() =>
            $"{Name} ({SystemType}, {Architecture}), версия {Version?.FullVersion}, id {ProductId}";
    }

    public class VersionInfo : IVersionInfo
    {
        public string FullVersion { get; set; }
        public string Major { get; set; }
        public string Minor { get; set; }
        public string Build { get; set; }

        public override string ToString() => FullVersion;
    }

    public class PcInfo : IPcInfo
    {
        public string Name { get; set; }
        public ICpuInfo CpuInfo { get; set; }
        public IRamInfo RamInfo { get; set; }
        public IList<IFileStorageInfo> FileStorageInfos { get; set; }
    }

    public class CpuInfo : ICpuInfo
    {
        public string Name { get; set; }
        public string CoresCount { get; set; }
        public string Architecture { get; set; }
    }

    public class RamInfo : IRamInfo
    {
        public ByteSize TotalSize { get; set; }
        public ByteSize AvailableSize { get; set; }
    }

    public class FileStorageInfo : IFileStorageInfo
    {
        public bool IsMain { get; set; }
        public string RootPath { get; set; }
        public ByteSize TotalSize { get; set; }
        public ByteSize AvailableSize { get; set; }
    }

    public class UserInSystemInfo : IUserInSystemInfo
    {
        public bool IsUserAdmin { get; set; }
        public string UserName { get; set; }
    }

    public class CertInStorageInfo : ICertInStorageInfo
    {
        public string CN { get; set; }
        public string Thumb { get; set; }
        public DateTime? StartedAt { get; set; }
        public DateTime? EndedAt { get; set; }
        public string StoredAt { get; set; }
        public string Key { get; set; }
    }
}
