/*
 * Builds the list of key storages that reenrollment can offer, drawing on two native sources.
 * AddStoragesForCspType asks EnumerateReaders for the provider's readers, then probes each one by
 * trying to create a throw-away key container. It classifies the reader from the provider's
 * unique-container string. AddTokenStorages reads a packed array of token records from the native
 * API. Both methods only append to the caller's list, so the caller decides their order and can
 * use either or both. Each native query first asks for a size, then fills a buffer of that size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Model;
using IxdeTro.Model.ReenroleManager;
using StorageInfo = IxdeTro.Model.ReenroleManager.StorageInfo;
using NativeStorageInfo = NativeLibs.Interfaces.CommonObject.CommonStructure.StorageInfo;

namespace IxdeTro.CryptoProviders.ReenroleManager;

internal class StoragesInfoHelper
{
    /// <summary>
    /// These are flags for the PP_ENUMREADERS query. The first call combines both flags to start
    /// the enumeration; later calls pass only CryptMedia to continue it.
    /// </summary>
    private const int CryptFirst = 0x1;
    private const int CryptMedia = 0x20;

    private readonly IElraVo _cryptoNativeApi;
    private readonly ICryptoLoggerAdapter _logger;
    private readonly IVellaTecTokenLogon _tokenLogon;

    public StoragesInfoHelper(
        IElraVo cryptoNativeApi,
        IVellaTecTokenLogon tokenLogon,
        ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _tokenLogon = tokenLogon;
        _logger = logger;
    }

    
    /// <summary>
    /// Appends one Token entry per native record. Nothing is added when either native call fails,
    /// when the reported size is zero or negative, or when the record count is zero.
    /// </summary>
    public void AddTokenStorages(List<StorageInfo> listStorages)
    {
        var cbSize = 0;
        // Calling with a null buffer only asks for the required byte count, which comes back in
        // cbSize.
        if (!_cryptoNativeApi.GetTokenStorages(IntPtr.Zero, ref cbSize) || cbSize <= 0)
            return;

        // The unmanaged buffer has exactly the reported size and is filled by the second call.
        var ptrForData = new SafeLocalAllocHandle(cbSize);

        if (!_cryptoNativeApi.GetTokenStorages(ptrForData.DangerousGetHandle(), ref cbSize))
        {
            return;
        }

        

        // The buffer starts with a Storages header holding Count and a pointer to the native
        // record array, which is unpacked next.
        var storages = (Storages) Marshal.PtrToStructure(ptrForData.DangerousGetHandle(), typeof(Storages));

        if (storages.Count <= 0)
            return;

        CertHelper.MarshalUnmanagedArray2Struct(storages.StorageInfo, storages.Count, out NativeStorageInfo[] storesInfo);


        foreach (var storageInfo in storesInfo)
        {
            // Every token is listed as writable, and its serial number is copied both to the
            // storage entry and to its TokenInfo.
            listStorages.Add(new StorageInfo
            {
                Name = storageInfo.TokenName.ToStringUtf8(),
                Type = CspStorageTypes.Token,
                HasSpace = true,
                SerialNumber = storageInfo.SerialNumber.ToStringUtf8(),
                TokenInfo = new Model.TokenInfo
                {
                    SlotId = storageInfo.TokenInfo.SlotId,
                    TokenType = storageInfo.TokenInfo.TokenType,
                    FormatType = storageInfo.FormatType,
                    Version = storageInfo.TokenVersion.ToStringUtf8(),
                    TokenName = storageInfo.TokenLabel.ToStringUtf8(),
                    SerialNumber = storageInfo.SerialNumber.ToStringUtf8(),
                }
            });
        }
    }


    /// <summary>
    /// Adds one entry per reader the provider reports for the given CSP type. A reader whose probe
    /// fails with any error other than a full keyset is skipped, and a null reader list adds
    /// nothing.
    /// </summary>
    public void AddStoragesForCspType(List<StorageInfo> listStorages, CspType localCspType,
        CancellationToken cancellationToken = default)
    {
        var (providerType, providerName) = ReenrollManagerHelper.TranslateCryptoProviderCategory(localCspType);

        var readers = EnumerateReaders(providerType, providerName);

        if (readers == null)
            return;

        foreach (var (readerName, serialNumber) in readers)
        {
            // Cancellation is checked before each reader, so it takes effect between native
            // probes, not during one.
            cancellationToken.Check(_logger);

            // A fresh GUID makes the container name unique, so CRYPT_NEWKEYSET tries to create a
            // new container on that reader rather than open an existing one. CRYPT_SILENT
            // suppresses provider UI.
            var providerId = @"\\.\" + readerName + @"\" + Guid.NewGuid();

            var storageInfo = new StorageInfo {HasSpace = true, Name = readerName};
            if (!_cryptoNativeApi.CryptAcquireContext(out var ntQueryKeySafeCryptProvHandle, providerId, providerName,
                    providerType, (uint)(CryptAcquireContextFlags.CRYPT_NEWKEYSET | CryptAcquireContextFlags.CRYPT_SILENT),
                    _tokenLogon))
            {
                var errCode = _cryptoNativeApi.GetLastError;

                // A full keyset still marks a usable reader, so the reader is kept with HasSpace
                // false. Any other error drops it.
                switch (errCode)
                {
                    case (int) W32ErrorCodes.NTE_TOKEN_KEYSET_STORAGE_FULL:
                        storageInfo.HasSpace = false;
                        break;
                    default:
                        continue;
                }
            }

            using (ntQueryKeySafeCryptProvHandle)
            {
                // The value 1000 is both the StringBuilder capacity and the size reported to the
                // provider. The call's result is not checked, so on failure the string stays
                // empty.
                var cbData = 1000;
                var szData = new StringBuilder(cbData);
                _cryptoNativeApi.CryptGetProvParam(ntQueryKeySafeCryptProvHandle,
                    CryptProvParam.PP_UNIQUE_CONTAINER, szData, ref cbData, 0);
                var sTypeStorage = szData.ToString();

                // The prefix decides the type. An empty string counts as a token only when the
                // probe hit a full keyset, and an unrecognised prefix leaves Type at its default.
                if (sTypeStorage.StartsWith("FAT12"))
                    storageInfo.Type = CspStorageTypes.Fat12;
                else if (sTypeStorage.StartsWith("DS"))
                    storageInfo.Type = CspStorageTypes.Ds;
                else if (sTypeStorage.StartsWith("REGISTRY"))
                    storageInfo.Type = CspStorageTypes.Registry;
                else if (sTypeStorage.StartsWith("HDIMAGE"))
                    storageInfo.Type = CspStorageTypes.HdImage;
                else if (sTypeStorage.StartsWith("SCARD"))
                    storageInfo.Type = CspStorageTypes.Token;
                else if (sTypeStorage == "" && !storageInfo.HasSpace)
                    storageInfo.Type = CspStorageTypes.Token;

                // The drive letter is taken from the seventh character onward of the reader name.
                // For example, "FAT12_E" yields "E:\", and that drive's volume label is stored.
                if (storageInfo.Type == CspStorageTypes.Fat12 && storageInfo.Name.Length > 6)
                {
                    var fileInfo = new FileInfo(storageInfo.Name.Substring(6) + @":\");
                    storageInfo.VolumeLabel = new DriveInfo(Path.GetPathRoot(fileInfo.FullName)).VolumeLabel;
                }

                // Only tokens receive the serial number parsed by EnumerateReaders; other storage
                // types leave it unset.
                if (storageInfo.Type == CspStorageTypes.Token)
                {
                    storageInfo.SerialNumber = serialNumber;
                }

                listStorages.Add(storageInfo);
            }

        }
    }

    /// <summary>
    /// Returns (reader name, serial) pairs, or null when the verify context or the size query
    /// fails. The list is empty if the first fill call fails.
    /// </summary>
    private IEnumerable<(string, string)>? EnumerateReaders(int providerType, string providerName)
    {
        // Returns the index of the first zero byte at or after startInd, which is where a
        // null-terminated string ends.
        static int FindStringEnd(byte[] str, int startInd)
        {
            var i = startInd;
            for (; str[i] != 0; i++)
            {
            }

            return i;
        }

        SafeCryptProvHandle container = new();

        // A verify context needs no key container, so null is passed as the container name.
        if (!_cryptoNativeApi.CryptAcquireContext(ref container, null, providerName, providerType,
                CryptAcquireContextFlags.VerifyContext,
                _tokenLogon))
        {
            return null;
        }

        using (container)
        {
            var serialsInfo = new List<(string, string)>();

            var command = CryptFirst | CryptMedia;

            // Asks for the size with a null buffer; that size fixes the single buffer reused for
            // every reader.
            var readersContainerSize = 0;
            if (!_cryptoNativeApi.CryptGetProvParam(container, CryptProvParam.PP_ENUMREADERS, IntPtr.Zero,
                    ref readersContainerSize, command))
            {
                return null;
            }

            var readersContainer = new byte[readersContainerSize];
            // Loops until the provider call returns false, which ends the enumeration.
            while (_cryptoNativeApi.CryptGetProvParam(container, CryptProvParam.PP_ENUMREADERS, readersContainer,
                       ref readersContainerSize, command))
            {
                // Drops CryptFirst so that later calls continue the enumeration instead of
                // restarting it.
                command = CryptMedia;

                // Each record holds three null-terminated ASCII strings: the first is skipped, the
                // second is the reader name and the third is the serial text. For bytes
                // "x\0R1\0ID_42\0", readerName is "R1" and the serial text is "ID_42".
                var rnameStartInd = FindStringEnd(readersContainer, 0) + 1;
                var sernumStartInd = FindStringEnd(readersContainer, rnameStartInd);
                var readerName = Encoding.ASCII.GetString(readersContainer, rnameStartInd,
                    sernumStartInd - rnameStartInd);
                rnameStartInd = sernumStartInd + 1;
                sernumStartInd = FindStringEnd(readersContainer, rnameStartInd);
                var serialNumberLong = Encoding.ASCII.GetString(readersContainer, rnameStartInd,
                    sernumStartInd - rnameStartInd);

                // "NO_MEDIA" in any case becomes an empty serial. Otherwise only the part after
                // the last underscore is kept, so "ID_42" becomes "42". A value without
                // underscores is kept whole, because LastIndexOf returns -1 and Substring(0)
                // returns everything.
                if (!serialNumberLong.Equals("NO_MEDIA", StringComparison.InvariantCultureIgnoreCase))
                {
                    serialNumberLong = serialNumberLong.Substring(serialNumberLong.LastIndexOf('_') + 1);
                }
                else serialNumberLong = "";


                // The same reader can be reported more than once. The first entry is kept, but an
                // empty serial in it is replaced by the later value.
                var readerInfoInd = serialsInfo.FindIndex(r => r.Item1 == readerName);
                if (readerInfoInd < 0)
                {
                    serialsInfo.Add((readerName, serialNumberLong));
                }
                else if (string.IsNullOrEmpty(serialsInfo[readerInfoInd].Item2))
                {
                    serialsInfo[readerInfoInd] = (readerName, serialNumberLong);
                }

                // Zeroing the buffer stops stale bytes from a longer earlier record from leaking
                // into the next parse. The size is reset because each call overwrites it with the
                // length actually written.
                Array.Clear(readersContainer, 0, readersContainer.Length);
                readersContainerSize = readersContainer.Length;
            }

            return serialsInfo;
        }
    }
}
