using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.System;

namespace Telbenix.SystemData.Models
{
    public class AppInfo : IAppInfo
    {
        public string AppRootPath { get; set; }
        public bool IsCurrentAppRunAsAdmin { get; set; }
    }

    public class CryptoStorage : ICryptoStorage
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public string ShortName { get; set; }
        public bool HasSpace { get; set; }
        public string VolumeLabel { get; set; }
        public string SerialNumber { get; set; }
        public TokenInfo TokenInfo { get; set; }
        ITokenInfo ICryptoStorage.TokenInfo => TokenInfo;
    }

    public class TokenInfo : ITokenInfo
    {
        public ulong SlotId { get; set; }
        public uint TokenType { get; set; }
        public string Version { get; set; }
        public string FormatType { get; set; }
    }

    public class DataCollectorSettings : IDataCollectorSettings
    {
        public TimeSpan InternalCacheTime { get; set; } = TimeSpan.FromMinutes(1);
    }
}
