/*
 * Wraps a received byte buffer and splits it into messages, each ending with byte 3. The messages
 * are kept both as ISO-8859-2 text (code page 28592) and as byte arrays. SetBuffer must be called
 * before the indexed getters can be used. It decodes the first length bytes and rebuilds both
 * lists. GetLength reports the message count only when the text and byte splits agree; otherwise
 * it reports 0. Callers index GetString(i) and GetBuffer(i) below that count.
 */
namespace QuataVik.OldExtLogic;

internal class ResponseData
{
    /// <summary>
    /// Holds the caller's array itself, not a copy, so clearing it also changes the caller's data.
    /// </summary>
    private byte[] _buffer;
    private List<byte[]> _listByte;
    private List<string> _listString;
    private int _length;

    private string _string;

    internal ResponseData()
    {
        _buffer = null;
        _length = 0;
        _string = string.Empty;
        _listString = [];
        _listByte = [];
    }

    internal void SetBuffer(byte[] buffer, int length)
    {
        // Zeroes the used part of the old array before letting go of it. This is skipped when the
        // same array is passed again, because clearing it would erase the new data.
        if (_buffer is not null && !ReferenceEquals(_buffer, buffer))
            Array.Clear(_buffer, 0, _length);

        _buffer = buffer;
        _length = length;

        _string = System.Text.Encoding.GetEncoding(28592).GetString(buffer, 0, length);
        // Empty segments are dropped, and byte 3 is appended to every remaining segment; a final
        // one that had none is no message yet and is left out, as the byte split leaves it out.
        _listString = _string[..(_string.LastIndexOf((char)3) + 1)].Split((char)3, StringSplitOptions.RemoveEmptyEntries).Select(x => x + (char)3).ToList();
        // Take(length) restricts the split to the received bytes. For example, 41 03 03 42 43 03
        // 44 gives [41 03] and [42 43 03]. The empty segment between the two 3s is dropped, and
        // the unterminated 44 is left out.
        _listByte = Split(_buffer?.Take(length).ToArray(), 3);
    }

    internal byte[] GetBuffer()
    {
        return _buffer;
    }

    /// <summary>
    /// Does no bounds check, so an i outside 0 to GetLength()-1 throws.
    /// </summary>
    internal byte[] GetBuffer(int i)
    {
        return _listByte[i];
    }

    internal string GetString()
    {
        return _string;
    }

    internal string GetString(int i)
    {
        return _listString[i];
    }

    internal int GetLength()
    {
        // Returning 0 on a mismatch keeps callers that loop up to GetLength inside the bounds of
        // both lists.
        return _listString.Count != _listByte.Count ? 0 : _listByte.Count;
    }

    /// <summary>
    /// A separator closes the current segment, with the separator added to it, but only if the
    /// segment already has bytes. Bytes after the last separator are discarded. A null source or
    /// any exception gives an empty list.
    /// </summary>
    private List<byte[]> Split(byte[] source, byte separator)
    {
        try
        {
            var lSplitted = new List<byte[]>();
            var result = Array.Empty<byte>();

            if (source is null)
                return lSplitted;

            foreach (var current in source)
                if (current == separator)
                {
                    if (result.Length > 0)
                    {
                        result = AddByteToArray(result, current);
                        lSplitted.Add(result);
                    }

                    result = Array.Empty<byte>();
                }
                else
                {
                    result = AddByteToArray(result, current);
                }

            return lSplitted;
        }
        catch (Exception)
        {
            return [];
        }
    }

    /// <summary>
    /// Allocates a new array one byte longer on every call, so building an n-byte segment copies
    /// about n²/2 bytes.
    /// </summary>
    private byte[] AddByteToArray(byte[] bArray, byte newByte)
    {
        try
        {
            var length = bArray.Length;
            var array = new byte[length + 1];
            bArray.CopyTo(array, 0);
            array[length] = newByte;
            return array;
        }
        catch (Exception)
        {
            return Array.Empty<byte>();
        }
    }
}
