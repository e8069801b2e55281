/*
 * Declares a named, lockable store of raw bytes addressed by offset, which the byte buffers sit
 * on. Open sizes and names it, Peek members read a typed value at an offset, Poke members write
 * one, and Expand grows it where IsFixedSize allows.
 */
using System;
using System.Collections;

namespace BrisaLio.Core.ByteBuffers
{
    public interface IXByteStore : IEnumerable, IDisposable
    {
        // Properties

        int Length { get; }
        bool IsFixedSize { get; }
        string Name { get; }


        // Methods

        // Instantiation Methods
        int Open(int length, string byteStoreName);

        bool Lock();
        void Unlock();

        // Peek Methods
        byte PeekByte(int offset);
        byte[] PeekBytes(int offset);
        byte[] PeekBytes(int offset, int count);
        bool PeekBoolean(int offset);
        Int16 PeekInt16(int offset);
        Int32 PeekInt32(int offset);
        Int64 PeekInt64(int offset);
        UInt16 PeekUInt16(int offset);
        UInt32 PeekUInt32(int offset);
        UInt64 PeekUInt64(int offset);
        Decimal PeekDecimal(int offset);
        Single PeekSingle(int offset);
        Double PeekDouble(int offset);
        DateTime PeekDateTime(int offset);
        Char PeekChar(int offset);


        // Poke Methods
        void PokeByte(int offset, byte value);
        /// <summary>
        /// The argument order differs from the Peek members: the source array and its offset come
        /// first, then the destination offset in the store and the byte count.
        /// </summary>
        void PokeBytes(byte[] sourceArray, int sourceOffset, int destinationOffset, int count);
        void PokeBoolean(int offset, bool value);
        void PokeInt16(int offset, Int16 value);
        void PokeInt32(int offset, Int32 value);
        void PokeInt64(int offset, Int64 value);
        void PokeUInt16(int offset, UInt16 value);
        void PokeUInt32(int offset, UInt32 value);
        void PokeUInt64(int offset, UInt64 value);
        void PokeDecimal(int offset, Decimal value);
        void PokeSingle(int offset, float value);
        void PokeDouble(int offset, Double value);
        void PokeDateTime(int offset, DateTime value);
        void PokeChar(int offset, Char value);

        // Manipulation Methods
        void ZeroStore();
        /// <summary>
        /// XExpandableByteStore returns the new length after copying into a larger array, while
        /// XFixedByteStore throws NotSupportedException instead.
        /// </summary>
        int Expand(int newLength);
    }
}
