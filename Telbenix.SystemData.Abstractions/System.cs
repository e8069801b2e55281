using System;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Support;

namespace Telbenix.SystemData.Abstractions.System
{
    public interface IOSData
    {
        string Name { get; }
        string Architecture { get; }
        /// <summary>
        /// Null when the collector cannot tell a server edition from a desktop one.
        /// </summary>
        bool? IsServer { get; }
        SystemType SystemType { get; }
        IVersionInfo Version { get; }
        string ProductId { get; }
        CompatibilityMode CompatibilityMode { get; }
    }

    public interface IUserInSystemInfo
    {
        bool IsUserAdmin { get; }
        string UserName { get; }
    }

    public interface IAppInfo
    {
        string AppRootPath { get; }
        bool IsCurrentAppRunAsAdmin { get; }
    }

    public interface ICertInStorageInfo
    {
        string CN { get; }
        string Thumb { get; }
        DateTime? StartedAt { get; }
        DateTime? EndedAt { get; }
        string StoredAt { get; }
        /// <summary>
        /// Raw certificate in base64
        /// </summary>
        string Key { get; }
    }
}
