/*
 * Computes GOST hashes either in one pass or incrementally across several calls. An incremental
 * session starts in InitHashByBlock, which stores a hash object under a new Guid in the injected
 * memory cache. HashBlockData appends stream data to it, GetHash or GetHashAboutBlock finalize it,
 * and ReleaseBlockHashObject removes and disposes it. The cache is the only state shared between
 * these calls, so a session lasts only as long as its cache entry, which expires after three hours
 * without access. CalcHash bypasses the cache and hashes a whole stream at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Extensions.Caching.Memory;
using NativeLibs.Interfaces;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Delegates;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using ErrorCodes = IxdeTro.Interface.Exceptions.ErrorCodes;
using HashAlgorithm = IxdeTro.Interface.Enums.HashAlgorithm;
using IncrementalHash = IxdeTro.SignHashHelper.Hash.IncrementalHash;

namespace IxdeTro.CryptoProviders
{
    /// <summary>
    /// Класс по работе с хешированием
    /// </summary>
    internal class IxdeTroHash : IIxdeTroHash, IDisposable
    {
        /// <summary>
        /// Stream data is read in 32 KiB chunks: when each Read fills the buffer, a 100 000-byte
        /// stream is appended in four calls, three of 32 768 bytes and one of 1 696.
        /// </summary>
        private const int FileChunkSize = 32768;

        /// <summary>
        /// Holds one entry per incremental session; the Guid key maps to a pair of the algorithm
        /// code and its IncrementalHash.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;

        public IxdeTroHash(IMemoryCache memoryCache, IVellaTecTokenLogon tokenLogon,
            ICryptoLoggerAdapter logger)
        {
            _memoryCache = memoryCache;
            _tokenLogon = tokenLogon;
            _logger = logger;
        }

        /// <summary>
        /// Получить словарь имен алгоритмов хеша
        /// </summary>
        private Dictionary<int, string> GetHashNames() => new()
        {
            {(int) HashAlgorithm.GostR3411_94, "Gost3411"},
            {(int) HashAlgorithm.Gost_R3411_12_256, "Gost3411_2012_256"},
            {(int) HashAlgorithm.Gost_R3411_12_512, "Gost3411_2012_512"}
        };

        /// <inheritdoc />
        /// <exception cref="ArgumentException">Неподдерживаемый тип алгоритма хеширования</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public Guid InitHashByBlock(HashAlgorithm hshAlg)
        {
            // The table is rebuilt on each call and lists the only three algorithms accepted here;
            // any other value is rejected before the try block, so that TxArgumentException is not
            // wrapped in an IxdeTroException.
            var hashNames = GetHashNames();
            if (!hashNames.ContainsKey((int) hshAlg))
            {
                throw LoggerHelper.LogException(
                    new TxArgumentException($"Неизвестный код типа хеш алгоритама [{hshAlg}]"), _logger);
            }

            try
            {
                // The Guid is the only handle the caller gets, and every later call must pass it
                // back.
                var hashBlocId = Guid.NewGuid();

                KeyValuePair<int, IncrementalHash> newHash =
                    new KeyValuePair<int, IncrementalHash>((int) hshAlg,
                        IncrementalHash.CreateHash(hashNames[(int) hshAlg], _tokenLogon, _logger));
                // With sliding expiration, each successful TryGetValue on the id restarts the
                // three-hour window; an idle session is evicted, and the registered callback runs
                // after removal, as it also does after an explicit Remove.
                _memoryCache.Set(hashBlocId, newHash,
                    new MemoryCacheEntryOptions()
                    {
                        PostEvictionCallbacks =
                        {
                            new PostEvictionCallbackRegistration()
                            {
                                EvictionCallback = CacheDelegates.OnRemovalCallBack
                            }
                        },
                        SlidingExpiration = TimeSpan.FromHours(3)
                    });
                return hashBlocId;
            }

            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_INIT_HASH, $"Ошибка при инициализации хеширования [{e.Message}]"), _logger);
            }
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentException">Заданные данные пусты</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public bool HashBlockData(Guid idBlockHash, Stream dataToAppendInHash,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // An unknown or expired id makes this return false instead of throwing, unlike
                // GetHashAboutBlock and ReleaseBlockHashObject.
                if (_memoryCache.TryGetValue(idBlockHash, out KeyValuePair<int, IncrementalHash> hsAlg))
                {
                    while (true)
                    {
                        // Checked before each chunk, so on cancellation the chunks already
                        // appended remain in the session's hash state.
                        cancellationToken.Check(_logger);
                        var buffer = new byte[FileChunkSize];
                        // Reads from the stream's current position to its end, with no rewind
                        // first.
                        var count = dataToAppendInHash.Read(buffer, 0, buffer.Length);
                        if (count == 0)
                        {
                            break;
                        }

                        hsAlg.Value.AppendData(buffer, 0, count);
                    }

                    return true;
                }

                return false;
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_HASH, $"Ошибка при дополнении данных при хешировании [{e.Message}]"), _logger);
            }
        }

        /// <inheritdoc />
        public byte[]? GetHash(Guid idBlockHash) =>
            GetHashAboutBlock(idBlockHash, false);


        /// <inheritdoc />
        /// <exception cref="TxArgumentException">Данные не найдены по заданному id</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public byte[]? GetHashAboutBlock(Guid idBlockHash, bool releaseBlockHash)
        {
            try
            {
                if (_memoryCache.TryGetValue(idBlockHash, out KeyValuePair<int, IncrementalHash> hsAlg))
                {
                    // The hash object is reset after finalizing, so while the entry is kept the
                    // same id can be used to hash new data.
                    var resultHash = hsAlg.Value.GetHashAndReset();
                    if (releaseBlockHash)
                    {
                        // Removal goes through the cache, which runs the registered eviction
                        // callback; this path does not call Dispose on the hash object itself.
                        _memoryCache.Remove(idBlockHash);
                    }

                    return resultHash;
                }

                // The not-found exception is thrown inside the try, so callers receive it wrapped
                // in an IxdeTroException.
                throw LoggerHelper.LogException(
                    new TxArgumentException($"Данные по заданному id не найдены [{idBlockHash}]"), _logger);
            }
            catch (Exception e)
            {
                // Every failure, including the not-found case above, is wrapped with ERROR_HASH.
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_HASH, $"Ошибка при получении данных при хешировании [{e.Message}]"), _logger);
            }
        }

        /// <inheritdoc />
        public byte[]? GetHash(Guid idBlockHash, bool releaseBlockHash) =>
            GetHashAboutBlock(idBlockHash, releaseBlockHash);

        /// <inheritdoc />
        /// <exception cref="TxArgumentException">Данные не найдены по заданному id</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public bool ReleaseBlockHashObject(Guid idBlockHash)
        {
            try
            {
                // An unknown id throws here, wrapped like other errors, rather than returning
                // false.
                if (_memoryCache.TryGetValue(idBlockHash, out KeyValuePair<int, IncrementalHash> hsAlg))
                {
                    _memoryCache.Remove(idBlockHash);
                    // The hash object is disposed right after removal, so the id must not be used
                    // again; any later call treats it as unknown.
                    hsAlg.Value?.Dispose();
                    return true;
                }

                throw LoggerHelper.LogException(
                    new TxArgumentException($"Данные по заданному id не найдены [{idBlockHash}]"), _logger);
            }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_HASH, $"Ошибка при дополнении данных при хешировании [{e.Message}]"), _logger);
            }
        }

        /// <inheritdoc />
        /// <exception cref="TxArgumentException">Данные не найдены по заданному id</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public byte[]? CalcHash(Stream contentToHash) =>
            CalcHash(contentToHash, HashAlgorithm.Gost_R3411_12_256);

        /// <inheritdoc />
        /// <exception cref="TxArgumentException">Данные не найдены по заданному id</exception>
        /// <exception cref="IxdeTroException">Ошибки связанные с криптопровайдером</exception>
        public byte[]? CalcHash(Stream contentToHash, HashAlgorithm hshAlg)
        {
            try
            {
                // GetAlgName falls back to the 2012 256-bit name for any unlisted value, so
                // CalcHash accepts algorithms that InitHashByBlock rejects.
                var algName = GetAlgName(hshAlg);
                return HashHelper.HashDataByAlg(contentToHash, algName, _tokenLogon, _logger);
            }
            catch (Exception e)
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(e,
                        ErrorCodes.ERROR_HASH, $"Ошибка при хешировании данных [{e.Message}]"),
                    _logger);
            }
        }

        /// <summary>
        /// Returns the same names as GetHashNames, but maps every other value to Gost3411_2012_256
        /// instead of failing.
        /// </summary>
        private string GetAlgName(HashAlgorithm hashAlg)
        {
            switch (hashAlg)
            {
                case HashAlgorithm.GostR3411_94:
                    return "Gost3411";
                case HashAlgorithm.Gost_R3411_12_512:
                    return "Gost3411_2012_512";
                default:
                    return "Gost3411_2012_256";
            }
        }

        public void Dispose()
        {
            // Disposes the injected cache itself, so every open session is lost and any other user
            // of that same cache instance can no longer use it.
            _memoryCache.Dispose();
        }
    }
}
