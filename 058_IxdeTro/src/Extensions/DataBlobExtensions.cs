/*
 * Copies a native DATA_BLOB's bytes into a new managed array. A zero length returns the shared
 * empty array without reading pbData.
 */
using System;
using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.UnsafeStructVersion;

namespace IxdeTro.Extensions
{
    internal static class DataBlobExtensions
    {
        public static byte[] ToByteArray(this DATA_BLOB_unsafe blob)
        {
            if (blob.cbData == 0)
                return Array.Empty<byte>();

            var newBlobArray = new byte[blob.cbData];
            Marshal.Copy(blob.pbData, newBlobArray, 0, (int)blob.cbData);
            return newBlobArray;
        }
    }
}
