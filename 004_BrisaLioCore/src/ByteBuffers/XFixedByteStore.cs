/*
 * Provides the fixed-size array-based byte store: IsFixedSize is true and every Expand call throws
 * NotSupportedException.
 */
using System;

namespace BrisaLio.Core.ByteBuffers
{
    [Serializable]
    public sealed class XFixedByteStore : XArrayBasedByteStore
    {
        // Public Properties
        public sealed override bool IsFixedSize
        {
            get { return true; }
        }

        // Public Methods
        public sealed override int Expand(int newLength)
        {
            throw new NotSupportedException();
        }
    }
}
