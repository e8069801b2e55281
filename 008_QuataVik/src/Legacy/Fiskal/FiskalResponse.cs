using System;
using System.Text;

namespace QuataVik.Legacy.Fiskal
{
    internal class FiskalResponse
    {
        private byte[]? _buffer;
        private byte[]? _data;
        private int _length;
        private string _string;

        internal FiskalResponse()
        {
            _buffer = null;
            _length = 0;
            _string = string.Empty;
        }

        /// <summary>
        /// Expects a buffer of a two-byte big-endian length followed by at least that many bytes.
        /// Anything shorter or inconsistent clears all state, so GetData returns null and GetString
        /// returns empty.
        /// </summary>
        internal void SetBuffer(byte[]? buffer, int length)
        {
            if (_buffer != null)
            {
                // Wipes the previous buffer before it is replaced. The caller's array is zeroed if
                // it is still being held elsewhere.
                Array.Clear(_buffer, 0, _length);
            }

            if (buffer == null || buffer.Length < 2 || buffer[0] * 256 + buffer[1] > buffer.Length - 2)
            {
                _buffer = null;
                _data = null;
                _length = 0;
                _string = string.Empty;
                return;
            }

            // The caller's array is kept by reference, not copied. Trailing bytes beyond the
            // declared length stay in it and are logged by GetResponseData.
            _buffer = buffer;
            _length = buffer[0] * 256 + buffer[1];
            _data = new byte[_length];
            Array.Copy(buffer, 2, _data, 0, _length);
            _string = Encoding.GetEncoding(1250).GetString(_data);
        }

        internal byte[]? GetBuffer() => _buffer;
        internal byte[]? GetData() => _data;
        internal string? GetString() => _string;
        internal int GetLength() => _length;
    }
}
