using System;

namespace ZenbeTra.Cryptography;

/// <summary>
/// An array of encrypted bytes.
/// </summary>
public class CryptoArray2 : IDisposable
{
    private readonly byte[] _salt;
    private readonly byte[] _password;

    private byte[] _encrypted;
    private byte[] _decrypted;
    private bool _locked;
    private bool _disposed;

    /// <summary>
    /// Constructs an array with a value.
    /// </summary>
    public CryptoArray2(byte[] array)
    {
        _salt = Guid.NewGuid().ToByteArray();
        _password = Guid.NewGuid().ToByteArray();

        // Update clears the source by default, so the caller's array is zeroed once construction
        // finishes.
        Update(array);
    }

    ~CryptoArray2()
    {
        Destroy();
    }

    /// <summary>
    /// Updates the stored value.
    /// </summary>
    /// <param name="source">The new value.</param>
    protected void Update(byte[] source, bool clearSource = true)
    {
        // Zero both old copies first. The new value starts locked, so an earlier decrypted
        // reference now holds zeros and GetValueRef throws.
        ClearArray(_encrypted);
        ClearArray(_decrypted);

        _encrypted = CryptographyHelper.Encrypt(_salt, _password, source);
        _locked = true;

        if (clearSource)
            ClearArray(source);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Destroy();
        GC.SuppressFinalize(this);
    }

    private void Destroy()
    {
        ClearArray(_salt);
        ClearArray(_password);
        ClearArray(_encrypted);
        ClearArray(_decrypted);

        // After this, Lock, Unlock and GetValueRef throw ObjectDisposedException.
        _disposed = true;
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException("The '" + GetType().Name + "' is disposed.");
    }

    /// <summary>
    /// Locks the decrypted value.
    /// </summary>
    public void Lock()
    {
        ThrowIfDisposed();

        if (!_locked)
        {
            // Zeroing in place also blanks any reference already handed out by GetValueRef.
            ClearArray(_decrypted);
            _decrypted = null;
            _locked = true;
        }
    }

    /// <summary>
    /// Unlocks the decrypted value.
    /// </summary>
    public IDisposable Unlock()
    {
        ThrowIfDisposed();

        if (_locked)
        {
            // Decrypts only on the locked-to-unlocked step, so repeated calls share one plaintext
            // array.
            _decrypted = CryptographyHelper.Decrypt(_salt, _password, _encrypted);
            _locked = false;
        }
        // Disposing any returned handle relocks the value for every holder, including other
        // handles still in use.
        return new LockDisposable(this);
    }

    /// <summary>
    /// Gets the decrypted value if unlocked. Otherwise, throws an exception.
    /// </summary>
    public byte[] GetValueRef()
    {
        ThrowIfDisposed();

        if (_locked)
            throw new InvalidOperationException($"The '{GetType().Name}' is locked. Call '{nameof(Unlock)}()' to use the decrypted value reference.");
        // Returns the live array, not a copy. It is zeroed when the value is locked.
        return _decrypted;
    }

    /// <summary>
    /// Clears array data.
    /// </summary>
    /// <param name="array">The array.</param>
    protected static void ClearArray(byte[] array)
    {
        if (array != null)
        {
            Array.Clear(array, 0, array.Length);
        }
    }

    private class LockDisposable : IDisposable
    {
        private readonly CryptoArray2 _array;

        public LockDisposable(CryptoArray2 array)
            => _array = array;

        public void Dispose()
            => _array.Lock();
    }
}
