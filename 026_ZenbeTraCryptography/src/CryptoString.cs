using System;

namespace ZenbeTra.Cryptography;

/// <summary>
/// A string of encrypted characters.
/// </summary>
public class CryptoString : CryptoArray
{
    /// <summary>
    /// Constructs an empty string.
    /// </summary>
    public CryptoString()
    {
    }

    /// <summary>
    /// Constructs a string with a value.
    /// </summary>
    /// <param name="str">The value of the string.</param>
    public CryptoString(string str)
        : this()
    {
        Update(str);
    }

    /// <summary>
    /// Sets the value of the string.
    /// </summary>
    /// <param name="str">The new value.</param>
    public void Update(string str)
    {
        // The temporary UTF-8 copy is zeroed after encryption, because CryptoArray.Update does not
        // clear its input.
        var data = System.Text.Encoding.UTF8.GetBytes(str);
        Update(data);
        Array.Clear(data, 0, data.Length);
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var data = ToArray();

        // A cleared or empty-constructed instance decrypts to null and stays null rather than
        // becoming an empty string.
        if (data == null)
            return null;

        var value = System.Text.Encoding.UTF8.GetString(data);
        Array.Clear(data, 0, data.Length);
        return value;
    }

    /// <summary>
    /// Decrypts again on every conversion.
    /// </summary>
    public static implicit operator string(CryptoString s)
        => s.ToString();

    public static implicit operator CryptoString(string s)
        => new(s);
}
