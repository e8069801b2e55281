namespace BrisaLio.Core.ByteBuffers
{
    /// <summary>
    /// Static size and offset math for the byte buffer layout, all in bytes. Nothing here checks
    /// indexes or lengths against a real buffer, so callers keep offsets in range.
    /// </summary>
    public static class XByteStoreBufferHelpers
    {
        internal static readonly int ArrayHeaderSize = 4;
        internal static readonly int StringHeaderSize = 4;
        internal static readonly int StringArrayMaxStringLengthSize = 4;
        /// <summary>
        /// A string array starts with an 8-byte header: a 4-byte element count followed by the
        /// 4-byte maximum string length shared by every element.
        /// </summary>
        internal static readonly int StringArrayHeaderSize = ArrayHeaderSize + StringArrayMaxStringLengthSize;

        internal static readonly int ObjectMaxDataLengthSize = 4;
        /// <summary>
        /// An object array header is likewise 8 bytes. Each element then adds its own 4-byte header
        /// before its data.
        /// </summary>
        internal static readonly int ObjectArrayHeaderSize = ArrayHeaderSize + ObjectMaxDataLengthSize;
        internal static readonly int ObjectHeaderSize = 4;
        internal static readonly int ObjectArrayMaxObjectDataLengthSize = 4;

        public static int GetObjectArrayMaxDataLengthOffset(int offset)
        {
            return offset + ArrayHeaderSize;
        }

        public static int GetObjectArrayElementOffset(int offset, int arrayIndex, int maxDataLength)
        {
            // With offset 100, index 2 and maxDataLength 10, this gives 100 + 8 + 2 * 14 = 136.
            return offset + ObjectArrayHeaderSize + (arrayIndex * GetObjectElementSize(maxDataLength));
        }

        public static int GetObjectArrayElementDataOffset(int offset, int arrayIndex, int maxDataLength)
        {
            // Skips the 4-byte element header. In the example above the data begins at 140.
            return ObjectHeaderSize + GetObjectArrayElementOffset(offset, arrayIndex, maxDataLength);
        }

        public static int GetObjectElementSize(int maxDataLength)
        {
            return ObjectHeaderSize + maxDataLength;
        }

        public static int GetObjectArraySize(int maxDataLength, int arrayLength)
        {
            // With maxDataLength 10 and 3 elements, this gives 8 + 3 * 14 = 50 bytes.
            return ObjectArrayHeaderSize + (arrayLength * GetObjectElementSize(maxDataLength));
        }

        /// <summary>
        /// Calculates the total size of an array of fixed length elements
        /// </summary>
        /// <param name="elementSize">the length of the array element</param>
        /// <param name="arrayLength">the length of the array (number of elements in the array)</param>
        /// <returns>int size of the array</returns>
        public static int CalculateArraySize(int elementSize, int arrayLength)
        {
            return ArrayHeaderSize + (arrayLength * elementSize);
        }

        /// <summary>
        /// Calculates the offset of the array element begin ArrayElementIndex from the beginning of the array.
        /// </summary>
        /// <param name="arrayOffset">the offset of this array</param>
        /// <param name="arrayIndex">the index of the element requested</param>
        /// <param name="elementSize">fixed byte length of each array element</param>
        /// <returns>int offset of the array element</returns>
        public static int CalculateArrayElementOffset(int arrayOffset, int arrayIndex, int elementSize)
        {
            return arrayOffset + ArrayHeaderSize + (arrayIndex * elementSize);
        }

        /// <summary>
        /// Calculates the total length of a string with the leading byte-array-header.
        /// </summary>
        /// <param name="stringLength">the length of the string (count in chars)</param>
        /// <returns>int the size of the string</returns>
        public static int CalculateStringSize(int stringLength)
        {
            // Each char takes two bytes, so a 3-char string needs 4 + 6 = 10 bytes.
            return StringHeaderSize + (stringLength * 2);
        }
        
        /// <summary>
        /// Calculates the total size of an string array. All strings in one string array have the same length.
        /// </summary>
        /// <param name="stringLength">the length of each string in the array (in chars)</param>
        /// <param name="arrayLength">the number of strings in the array</param>
        /// <returns>int the size including the array length </returns>
        public static int CalculateStringArraySize(int stringLength, int arrayLength)
        {
            // Every slot is sized for stringLength. With 5 chars and 3 strings this gives 8 + 3 *
            // 14 = 50 bytes.
            return StringArrayHeaderSize + (arrayLength * CalculateStringSize(stringLength));
        }

        /// <summary>
        /// Calculates the offset of the string that begins with the Array element offset.
        /// </summary>
        /// <param name="arrayOffset">the offset of the array within this XByteStoreBuffer.</param>
        /// <param name="arrayIndex">the index of the string from the array (zero-based)</param>
        /// <param name="elementSize">the total length of the string array element (includes the fixed length string header)</param>
        /// <returns></returns>
        public static int CalculateStringArrayItemOffset(int arrayOffset, int arrayIndex, int elementSize)
        {
            // elementSize is expected to be a CalculateStringSize result. Index 0 begins 8 bytes
            // past arrayOffset.
            return arrayOffset + StringArrayHeaderSize + (arrayIndex * elementSize);
        }
        
    }
}
