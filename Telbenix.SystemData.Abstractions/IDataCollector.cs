using System;
using System.Collections.Generic;
using System.Threading;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.System;

namespace Telbenix.SystemData.Abstractions
{
    /// <summary>
    /// Сбор данных о системе: ОС, железо, пользователь, программы, крипто-хранилища и сертификаты
    /// </summary>
    public interface IDataCollector
    {
        IOSData GetOsData { get; }
        IPcInfo GetPcInfo { get; }
        IUserInSystemInfo GetUserInSystemInfo { get; }
        IAppInfo GetAppInfo { get; }
        ISoftwareInfo GetSoftwareInfo { get; }
        IList<ICryptoStorage> GetStorages { get; }
        IList<ICertInStorageInfo> GetCertificates(StorageType storageType, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Настройки сборщика данных
    /// </summary>
    public interface IDataCollectorSettings
    {
        /// <summary>
        /// Время жизни закешированных данных о железе и программах
        /// </summary>
        TimeSpan InternalCacheTime { get; }
    }
}
