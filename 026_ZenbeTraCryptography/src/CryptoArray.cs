using System;

namespace ZenbeTra.Cryptography;

/// <summary>
/// An array of encrypted bytes.
/// </summary>
public class CryptoArray : IDisposable
{
    private readonly byte[] _salt;
    private readonly byte[] _password;

    private byte[] _encrypted;

    /// <summary>
    /// Constructs an empty array.
    /// </summary>
    public CryptoArray()
    {
        // Each instance gets its own 16-byte salt and password from fresh GUIDs, so its derived
        // key differs from every other instance's.
        _salt = Guid.NewGuid().ToByteArray();
        _password = Guid.NewGuid().ToByteArray();
    }

    /// <summary>
    /// Constructs an array with a value.
    /// </summary>
    /// <param name="array">The value of the array.</param>
    public CryptoArray(byte[] array)
        : this()
    {
        Update(array);
    }

    ~CryptoArray()
    {
        Destroy();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Destroy();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs from both Dispose and the finalizer. Salt and password are zeroed in place because the
    /// fields are readonly.
    /// </summary>
    private void Destroy()
    {
        Clear();
        Array.Clear(_salt, 0, _salt.Length);
        Array.Clear(_password, 0, _password.Length);
    }

    /// <summary>
    /// Sets the value of the array.
    /// </summary>
    /// <param name="array">The new value.</param>
    public void Update(byte[] array)
    {
        // Wipe the old ciphertext before replacing it. A null array leaves the value cleared,
        // since Encrypt returns null for null.
        Clear();
        _encrypted = CryptographyHelper.Encrypt(_salt, _password, array);
    }

    /// <summary>
    /// Clears the value of the array.
    /// </summary>
    public void Clear()
    {
        if (_encrypted != null)
        {
            Array.Clear(_encrypted, 0, _encrypted.Length);
            _encrypted = null;
        }
    }

    /// <summary>
    /// Converts the value of the encrypted array into its equivalent array representation.
    /// </summary>
    /// <returns>The equivalent array representation.</returns>
    public byte[] ToArray()
        => CryptographyHelper.Decrypt(_salt, _password, _encrypted);
}
