/*
 * Copies hardware, software, certificate, crypto-storage and file-upload data from the
 * system-inspection interfaces into the desktop DTO classes. Each public method takes one source
 * object and builds a new DTO from its fields. The software conversion passes its crypto-provider,
 * driver and antivirus parts to private helpers. No state is shared, so the methods can be called
 * in any order. Optional nested parts become null in the DTO when missing from the source, but
 * each public method reads its argument directly, so a null argument throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using TxCollector.Desktop.Abstractions.Dto.CryptoStorage;
using TxCollector.Desktop.Abstractions.Dto.FileUpload;
using TxCollector.Desktop.Abstractions.Dto.Pc;
using TxCollector.Desktop.Abstractions.Dto.Software;
using TxCollector.Desktop.Abstractions.Interfaces;
using ICertInStorageInfo = Telbenix.SystemData.Abstractions.System.ICertInStorageInfo;
using CertInfoDto = TxCollector.Desktop.Abstractions.Dto.Cert.CertInfo;

namespace TxCollector.Desktop.Helpers
{
    internal class TypesConverter
    {
        /// <summary>
        /// Copies the CPU name, and the RAM and per-disk sizes in megabytes. CpuInfo, RamInfo and
        /// FileStorageInfos are read without null checks, so the source must supply all three.
        /// ToList evaluates the disk query immediately, so the DTO holds a finished list rather
        /// than a deferred query over the source.
        /// </summary>
        public static PcConfiguration ConvertToPcConfiguration(IPcInfo pcInfo)
        {
            return new PcConfiguration
            {
                CpuInfo = new CpuInfo
                {
                    FullName = pcInfo.CpuInfo.Name
                },
                RamInfo = new RamInfo
                {
                    FullMb = pcInfo.RamInfo.TotalSize.MegaBytes,
                    AvailableMb = pcInfo.RamInfo.AvailableSize.MegaBytes
                },
                DiskInfos = pcInfo.FileStorageInfos.Select(disk => new DiskInfo()
                {
                    MainDisk = disk.IsMain,
                    RootPath = disk.RootPath,
                    AvailableMb = disk.AvailableSize.MegaBytes,
                    FullMb = disk.TotalSize.MegaBytes
                }).ToList()
            };
        }

        public static SoftwareConfiguration ConvertToSoftwareConfiguration(ISoftwareInfo softwareInfo)
        {
            return new SoftwareConfiguration
            {
                CryptoProviders = ConvertToCryptoProviders(softwareInfo.CryptoProviders),
                Drivers = ConvertToDriverInfo(softwareInfo.Drivers),
                Browsers = softwareInfo.Browsers?
                    .Select(browser => new BrowserInfo
                    {
                        Name = browser.Name,
                        Version = browser.Version,
                        IsDefault = browser.IsDefault,
                        InstallIn = browser.InstallIn?.ToString()
                    }).ToList(),
                Antiviruses = ConvertToAntivirusInfoList(softwareInfo.Antiviruses)
            };
        }

        public static CryptoStorage ConvertToCryptoStorage(ICryptoStorage cryptoStorage)
        {
            // TokenInfo is the only nested part that is checked for null; a storage with no token
            // gives a null TokenInfo in the DTO.
            return new CryptoStorage
            {
                Name = cryptoStorage.Name,
                Type = cryptoStorage.Type,
                ShortName = cryptoStorage.ShortName,
                HasSpace = cryptoStorage.HasSpace,
                VolumeLabel = cryptoStorage.VolumeLabel,
                TokenInfo = cryptoStorage.TokenInfo is null ? null : new TokenInfo
                {
                    SlotId = cryptoStorage.TokenInfo.SlotId,
                    TokenType = cryptoStorage.TokenInfo.TokenType
                }
            };
        }

        public static CertInfoDto ConvertToCertInfo(ICertInStorageInfo certInStorageInfo)
        {
            // Thumb is mapped to ThumbPrint and Key to PublicKey; the other fields keep their
            // names.
            return new CertInfoDto
            {
                CN = certInStorageInfo.CN,
                ThumbPrint = certInStorageInfo.Thumb,
                StartedAt = certInStorageInfo.StartedAt,
                EndedAt = certInStorageInfo.EndedAt,
                StoredAt = certInStorageInfo.StoredAt,
                PublicKey = certInStorageInfo.Key
            };
        }

        public static UploadStart ConvertToUploadStart(ISendFileInfo sendFileInfo)
        {
            // Size is read from DataStream.Length when this method is called, so DataStream must
            // already be set and able to report its length.
            return new()
            {
                FileDescription = new()
                {
                    Name = sendFileInfo.FileName,
                    Size = sendFileInfo.DataStream.Length
                },
                Comment = sendFileInfo.Comment,
                SpecificSubDir = sendFileInfo.SubDirName
            };
        }

        /// <summary>
        /// Returns null when the whole provider block is missing. CryptoPro and VipNet are each
        /// converted only if present. Inside CryptoPro, Version and License are read without
        /// checks, so a CryptoPro entry must include both. Only ExtendData is optional, and a
        /// missing ExtendData gives a null ExtendData in the DTO.
        /// </summary>
        private static CryptoProviders ConvertToCryptoProviders(ICryptoProviders cryptoProviders)
        {
            if (cryptoProviders is null) return null;

            return new CryptoProviders
            {
                CryptoPro = cryptoProviders.CryptoPro is null ? null : new CryptoPro
                {
                    InstallDate = cryptoProviders.CryptoPro.InstallDate,
                    Major = cryptoProviders.CryptoPro.Version.Major,
                    Minor = cryptoProviders.CryptoPro.Version.Minor,
                    Build = cryptoProviders.CryptoPro.Version.Build,
                    License = new License
                    {
                        IsActive = cryptoProviders.CryptoPro.License.IsActive,
                        ExtendData = cryptoProviders.CryptoPro.License.ExtendData is null ? null : new LicenseExtendData
                        {
                            IsPerpetual = cryptoProviders.CryptoPro.License.ExtendData.IsPerpetual,
                            ExpDate = cryptoProviders.CryptoPro.License.ExtendData.ExpireDate
                        }
                    }
                },
                Vipnet = cryptoProviders.VipNet is null ? null : new Vipnet
                {
                    Contains = cryptoProviders.VipNet.IsAnyCspProduct
                }
            };
        }

        private static List<AntivirusInfo> ConvertToAntivirusInfoList(IEnumerable<IAntivirusInfo> antivirusInfos)
        {
            // A null collection gives a null list, and an empty collection gives an empty list.
            // WorkFormat is read for every entry without a check, so every antivirus entry must
            // supply it.
            if (antivirusInfos is null) return null;

            return antivirusInfos.Select(antivirus => new AntivirusInfo
            {
                Name = antivirus.Name,
                Version = antivirus.Version,
                RealTimeStatus = antivirus.RealTimeStatus,
                SignatureStatus = antivirus.SignatureStatus,
                AntivirusType = new AntivirusType
                {
                    Firewall = antivirus.WorkFormat.Firewall,
                    Antivirus = antivirus.WorkFormat.Antivirus,
                    Antispyware = antivirus.WorkFormat.Antispyware,
                    InternetSettings = antivirus.WorkFormat.InternetSettings,
                    UserAccountControl = antivirus.WorkFormat.UserAccountControl
                }
            }).ToList();
        }

        private static Drivers ConvertToDriverInfo(IDrivers drivers)
        {
            if (drivers is null) return null;
            // With neither driver present, the method returns null instead of a Drivers object
            // with two null members. With only RuToken present, the result has Rutoken set and
            // JaCarta left null.
            if (drivers.RuToken is null && drivers.JaCarta is null) return null;

            var result = new Drivers();

            if (drivers.RuToken is not null)
            {
                result.Rutoken = new Rutoken
                {
                    Version = drivers.RuToken.Version
                };
            }

            if (drivers.JaCarta is not null)
            {
                // InstallLocation is mapped to InstallPath; the other JaCarta fields keep their
                // names.
                result.JaCarta = new JaCarta
                {
                    Version = drivers.JaCarta.Version,
                    InstallDate = drivers.JaCarta.InstallDate,
                    InstallPath = drivers.JaCarta.InstallLocation
                };
            }
            return result;
        }
    }
}
