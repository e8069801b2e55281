/*
 * Provides helpers for native memory behind an IntPtr: a zero check, a copy of a given byte count,
 * and ANSI or UTF-8 string reads.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IxdeTro.Extensions
{
    internal static class IntPtrExtentions
    {
        public static bool IsZeroPtr(this IntPtr ptr)
        {
            return ptr.Equals(IntPtr.Zero);
        }

        public static byte[] GetByteFromPtr(this IntPtr ptr, int size)
        {
            var bytes = new byte[size];

            Marshal.Copy(ptr, bytes, 0, size);

            return bytes;
        }

        public static string ToStringAnsi(this IntPtr psz)
        {
            return Marshal.PtrToStringAnsi(psz);
        }

        public static string ToStringUtf8(this IntPtr nativeUtf8)
        {
            // Scans forward to the first zero byte to find the length, and the terminator is not
            // copied. For example, bytes 0x68 0x69 0x00 give a length of 2 and the string "hi".
            var len = 0;
            while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
            var buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);

            return Encoding.UTF8.GetString(buffer);
        }
    }
}
