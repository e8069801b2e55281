/*
 * Wraps a HashProvider that HashProviderDispenser picks for a named algorithm. Data is fed to it
 * in pieces, and the digest is handed out with a reset so the object can be reused. Instances come
 * only from CreateHash. After Dispose every public call throws ObjectDisposedException, and the
 * provider is released once.
 */
using System;
using NativeLibs.Interfaces;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Helper;
using IxdeTro.SignHashHelper.Hash.Providers;

namespace IxdeTro.SignHashHelper.Hash;

internal sealed class IncrementalHash : IDisposable
{
    private readonly string _algorithmName;
    private HashProvider _hash;
    private bool _disposed;

    private IncrementalHash(string algName, HashProvider provider)
    {
        _algorithmName = algName;
        _hash = provider;
    }

    public string AlgorithmName => _algorithmName;

    public void AppendData(byte[] data)
    {
        if (data == null) throw new ArgumentNullException(nameof(data));
        AppendData(data, 0, data.Length);
    }

    /// <summary>
    /// The range checks run before the disposed check, so bad arguments are reported first. For
    /// example, offset 2 and count 3 on a 4-byte array fail because 4 - 3 &lt; 2.
    /// </summary>
    public void AppendData(byte[] data, int offset, int count)
    {
        if (data == null) throw new ArgumentNullException(nameof(data));
        if (offset < 0) throw new ArgumentOutOfRangeException(nameof(offset), "SR.ArgumentOutOfRange_NeedNonNegNum");
        if (count < 0 || count > data.Length) throw new ArgumentOutOfRangeException(nameof(count));
        if (data.Length - count < offset) throw new ArgumentException("SR.Argument_InvalidOffLen");
        if (_disposed) throw new ObjectDisposedException(typeof(IncrementalHash).Name);
        AppendData(new ReadOnlySpan<byte>(data, offset, count));
    }

    /// <summary>
    /// Data goes straight to the provider. When the dispenser gave no provider, the data is
    /// ignored.
    /// </summary>
    public void AppendData(ReadOnlySpan<byte> data)
    {
        if (_disposed) throw new ObjectDisposedException(typeof(IncrementalHash).Name);
        _hash?.AppendHashData(data);
    }

    /// <summary>
    /// Returns the finished digest and resets the provider so a new message can be hashed. Returns
    /// null when there is no provider.
    /// </summary>
    public byte[] GetHashAndReset()
    {
        if (_disposed) throw new ObjectDisposedException(typeof(IncrementalHash).Name);
        return _hash?.FinalizeHashAndReset();
    }

    /// <summary>
    /// bytesWritten is set to 0 first, so it is 0 whenever false comes back because there is no
    /// provider.
    /// </summary>
    public bool TryGetHashAndReset(Span<byte> destination, out int bytesWritten)
    {
        if (_disposed) throw new ObjectDisposedException(typeof(IncrementalHash).Name);
        bytesWritten = 0;
        return _hash != null && _hash.TryFinalizeHashAndReset(destination, out bytesWritten);
    }

    /// <summary>
    /// Marks the object disposed before releasing the provider. Clearing _hash makes a second
    /// Dispose return early.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        if (_hash == null) return;
        _hash.Dispose();
        _hash = null;
    }

    /// <summary>
    /// A null or empty name is logged and thrown as TxArgumentException before any provider is
    /// requested. tokenLogon and logger pass through to the dispenser.
    /// </summary>
    public static IncrementalHash CreateHash(string hashAlgorithm, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger)
    {
        if (string.IsNullOrEmpty(hashAlgorithm))
            throw LoggerHelper.LogException(new TxArgumentException(nameof(hashAlgorithm)), logger);
        return new IncrementalHash(hashAlgorithm, HashProviderDispenser.CreateHashProvider(hashAlgorithm, tokenLogon, logger));
    }
}
