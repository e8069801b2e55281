using System;

namespace BrisaLio.Core.ByteBuffers
{
    /// <summary>Thrown when a byte store buffer's head or tail cannot be moved as asked.</summary>
    public class XByteStoreBufferException : Exception
    {
        public XByteStoreBufferException(string message) : base(message) { }
    }

    /// <summary>Thrown when a byte store cannot be resized as asked.</summary>
    public class XByteStoreException : Exception
    {
        public XByteStoreException(string message) : base(message) { }
    }
}
