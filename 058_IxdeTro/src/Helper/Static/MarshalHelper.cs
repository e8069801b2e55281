/*
 * Moves data between managed values and native memory, by copying a structure into a fresh native
 * allocation and by reading zero-terminated wide strings.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.Handles;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IxdeTro.Helper.Static
{
    internal static class MarshalHelper
    {
        /// <summary>
        /// Allocates a native block of T's marshalled size and copies the structure into it; false
        /// skips freeing old contents because the block is new. The caller owns the returned handle
        /// and must dispose it.
        /// </summary>
        public static SafeLocalAllocHandle GetIntPtr<T>(T inputObject) where T : struct
        {
            var safeLocalAllocHandle = new SafeLocalAllocHandle(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(inputObject, safeLocalAllocHandle.DangerousGetHandle(), false);
            return safeLocalAllocHandle;
        }

        /// <summary>
        /// On Windows, wide chars are UTF-16 and PtrToStringUni reads them. Elsewhere, the code
        /// reads 4-byte UTF-32 units until a zero unit, so "AB" followed by a zero unit yields
        /// "AB".
        /// </summary>
        public static unsafe string ReadWideString(this IntPtr ptrWStr)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return Marshal.PtrToStringUni(ptrWStr);
            }

            var sb = new StringBuilder();
            var pointer = (byte*)ptrWStr.ToPointer();
            var tmp = Encoding.UTF32.GetString(pointer, 4);
            while (tmp != "\0")
            {
                sb.Append(tmp);
                pointer += 4;
                tmp = Encoding.UTF32.GetString(pointer, 4);
            }

            return sb.ToString();
        }
    }
}
