/*
 * Provides the growable array-based byte store, which replaces its inner array with a larger copy
 * to expand.
 */
using System;

namespace BrisaLio.Core.ByteBuffers
{
    [Serializable]
    public sealed class XExpandableByteStore : XArrayBasedByteStore
    {
        // Public Properties
        public sealed override bool IsFixedSize
        {
            get { return false; }
        }

        // Public Methods
        public sealed override int Expand(int newLength)
        {
            if (newLength <= Length)
            {
                throw new XByteStoreException("The new length of the Byte Store must be greater than the current length.");
            }

            // Existing bytes keep their offsets and new bytes start at zero, so growing from 8 to
            // 12 leaves offsets 8 to 11 zero.
            var expandedByteArray = new byte[newLength];
            InnerByteArray.CopyTo(expandedByteArray, 0);
            InnerByteArray = expandedByteArray;
            return InnerByteArray.Length;
        }
    }
}
