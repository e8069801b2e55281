using System.Collections.Generic;
using ByteSizeLib;

namespace Telbenix.SystemData.Abstractions.Hardware
{
    public interface IPcInfo
    {
        string Name { get; }
        ICpuInfo CpuInfo { get; }
        IRamInfo RamInfo { get; }
        IList<IFileStorageInfo> FileStorageInfos { get; }
    }

    public interface ICpuInfo
    {
        string Name { get; }
        string CoresCount { get; }
        string Architecture { get; }
    }

    public interface IRamInfo
    {
        ByteSize TotalSize { get; }
        ByteSize AvailableSize { get; }
    }

    public interface IFileStorageInfo
    {
        bool IsMain { get; }
        string RootPath { get; }
        ByteSize TotalSize { get; }
        ByteSize AvailableSize { get; }
    }

    /// <summary>
    /// Крипто-хранилище (контейнер, токен)
    /// </summary>
    public interface ICryptoStorage
    {
        string Name { get; }
        int Type { get; }
        string ShortName { get; }
        bool HasSpace { get; }
        string VolumeLabel { get; }
        string SerialNumber { get; }
        /// <summary>
        /// Null when the storage is not a token.
        /// </summary>
        ITokenInfo TokenInfo { get; }
    }

    public interface ITokenInfo
    {
        ulong SlotId { get; }
        uint TokenType { get; }
        string Version { get; }
        string FormatType { get; }
    }
}
