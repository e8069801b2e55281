using System;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using NativeLibs.Interfaces.Init;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Helper;

namespace IxdeTro.SignHashHelper.Hash.Providers;

/// <summary>Hash state kept by the crypto provider; appended data is hashed there.</summary>
internal abstract class HashProvider : IDisposable
{
    public abstract void AppendHashData(ReadOnlySpan<byte> data);

    /// <summary>Returns the hash and starts a new one.</summary>
    public abstract byte[] FinalizeHashAndReset();

    public bool TryFinalizeHashAndReset(Span<byte> destination, out int bytesWritten)
    {
        var hash = FinalizeHashAndReset();
        if (hash.Length > destination.Length)
        {
            bytesWritten = 0;
            return false;
        }

        hash.CopyTo(destination);
        bytesWritten = hash.Length;
        return true;
    }

    public abstract void Dispose();
}

/// <summary>Hands out the provider-backed hash of a named GOST algorithm.</summary>
internal static class HashProviderDispenser
{
    public static HashProvider CreateHashProvider(string hashAlgorithm, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger)
    {
        return hashAlgorithm switch
        {
            "Gost3411" => new NativeHashProvider(0x801E, 75, tokenLogon, logger),
            "Gost3411_2012_256" => new NativeHashProvider(0x8021, 80, tokenLogon, logger),
            "Gost3411_2012_512" => new NativeHashProvider(0x8022, 81, tokenLogon, logger),
            _ => throw LoggerHelper.LogException(
                new TxArgumentException($"Неизвестный алгоритм хеширования [{hashAlgorithm}]"), logger)
        };
    }

    private sealed class NativeHashProvider : HashProvider
    {
        private readonly int _algId;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly IElraVo _api = CryptoInit.NativeApi;
        private readonly SafeCryptProvHandle _prov = new();
        private SafeHashHandle _hash;

        public NativeHashProvider(int algId, int provType, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger)
        {
            _algId = algId;
            _logger = logger;
            if (!_api.CryptAcquireContext(ref _prov, null, null, provType,
                    CryptAcquireContextFlags.CRYPT_VERIFYCONTEXT, tokenLogon))
                throw LoggerHelper.LogException(new CryptoProviderNotFoundException(_api.GetLastError), logger);
            _hash = CreateHash();
        }

        private SafeHashHandle CreateHash()
        {
            if (!_api.CryptCreateHash(_prov, _algId, SafeKeyHandle.InvalidHandle, CryptCreateHashFlags.None, out var hash))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.HashObjectCreationError,
                    "Не удалось создать объект хеширования", _api.GetLastError), _logger);
            return hash;
        }

        public override void AppendHashData(ReadOnlySpan<byte> data)
        {
            var bytes = data.ToArray();
            if (!_api.CryptHashData(_hash, bytes, bytes.Length, 0))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptHashDataError,
                    "Ошибка хеширования данных", _api.GetLastError), _logger);
        }

        public override byte[] FinalizeHashAndReset()
        {
            int size = 0;
            if (!_api.CryptGetHashParam(_hash, CryptHashProperty.HashVal, Span<byte>.Empty, ref size, 0))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.HashObjectCannotBeRetrieved,
                    "Не удалось получить значение хеша", _api.GetLastError), _logger);
            var value = new byte[size];
            if (!_api.CryptGetHashParam(_hash, CryptHashProperty.HashVal, value.AsSpan(), ref size, 0))
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.HashObjectCannotBeRetrieved,
                    "Не удалось получить значение хеша", _api.GetLastError), _logger);
            _hash.Dispose();
            _hash = CreateHash();
            return value;
        }

        public override void Dispose()
        {
            _hash?.Dispose();
            _prov.Dispose();
        }
    }
}
