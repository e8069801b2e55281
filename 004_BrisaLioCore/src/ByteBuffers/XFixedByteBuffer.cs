using System;

namespace BrisaLio.Core.ByteBuffers
{
    /// <summary>
    /// Buffer over an XFixedByteStore, whose Expand always throws NotSupportedException. Capacity
    /// therefore has to be chosen at construction.
    /// </summary>
    [Serializable]
    public class XFixedByteBuffer : XByteStoreBuffer<XFixedByteStore>
    {
        // Constructors
        public XFixedByteBuffer() { }

        public XFixedByteBuffer(int capacity) : base(capacity) { }
        public XFixedByteBuffer(byte[] byteArray) : base(byteArray) { }

        public XFixedByteBuffer(byte[] byteArray, string bufferName) : base(byteArray, bufferName) { }

        public XFixedByteBuffer(byte[] byteArray, int count, string bufferName) : base(byteArray, count, bufferName) { }

        public XFixedByteBuffer(byte[] sourceArray, int sourceOffset, int count, string bufferName) : base(sourceArray, sourceOffset, count, bufferName) { }

        public XFixedByteBuffer(int capacity, string bufferName) : base(capacity, bufferName) { }


        /// <summary>
        /// Peeks a delimited set of bytes from the stream.
        /// </summary>
        /// <param name="offset">offset position in the array where the value will be read</param>
        /// <param name="length">The total number of bytes to return</param>
        /// <returns>XByteBuffer</returns>
        public XByteBuffer PeekByteBuffer(int offset, int length)
        {
            // Returns length bytes starting at offset as a new growable XByteBuffer, peeked with
            // safePeek false. Peeking does not move this buffer.
            return new XByteBuffer(PeekRawBytes(offset, length, false));
        }

        /// <summary>
        /// Peeks a delimited set of bytes from the stream.
        /// </summary>
        /// <param name="offset">offset position in the array where the value will be read</param>
        /// <param name="length">The total number of bytes to return</param>
        /// <returns>XFixedByteBuffer</returns>
        public XFixedByteBuffer PeekFixedByteBuffer(int offset, int length)
        {
            // Same slice as PeekByteBuffer, but the result is another fixed-size buffer that
            // cannot grow past length.
            return new XFixedByteBuffer(PeekRawBytes(offset, length, false));
        }


    }
}
