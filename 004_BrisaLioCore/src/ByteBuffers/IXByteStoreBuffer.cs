/*
 * Declares the full contract of a named, lockable byte buffer that stores typed values, arrays,
 * strings and objects as bytes. Peek and Poke members address the buffer by an explicit offset,
 * Read and Write members take no offset, and Head and Tail are int properties that AdjustHead and
 * AdjustTail shift. XFixedByteBuffer implements it as an XByteStoreBuffer over an XFixedByteStore.
 * XByteStoreBufferHelpers holds the size arithmetic for the array, string and object layouts.
 * Objects become bytes either through an IXObjectByteConverter passed to each call or through the
 * members that take a plain object.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace BrisaLio.Core.ByteBuffers
{
    public interface IXByteStoreBuffer : IEnumerable, IDisposable
    {
        // Properties
        void AdjustHead(int deltaHead);
        void AdjustTail(int deltaTail);
        int Capacity { get; }
        /// <summary>
        /// XFixedByteBuffer uses XFixedByteStore, which reports a fixed size and throws
        /// NotSupportedException from Expand. XExpandableByteStore reports false and grows by
        /// copying into a larger array.
        /// </summary>
        bool IsFixedSize { get; }    
        int DataLength { get; }
        /// <summary>
        /// Takes a minimum amount to add, not the target length that IXByteStore.Expand takes.
        /// XExpandableByteStore.Expand throws unless its target is greater than the current Length,
        /// and XFixedByteStore.Expand always throws.
        /// </summary>
        void Expand(int minimumToExpand);
        int ExpansionPercentage { get; set; }
        /// <summary>
        /// Typed as System.Runtime.Serialization.IFormatter, whose Serialize and Deserialize work
        /// on a Stream and a whole object graph. The per-call converters used by the generic object
        /// members work differently.
        /// </summary>
        IFormatter Formatter { get; set; }
        int Head { get; }
        bool IsEmpty { get; }
        string Name { get; }

        // Methods
        bool Lock();

        void Unlock();

        bool PeekBoolean(int offset);
        bool PeekBoolean();

        bool[] PeekBooleanArray();
        bool[] PeekBooleanArray(int offset);
        /// <summary>
        /// Element offsets follow CalculateArrayElementOffset: the array offset, plus the 4-byte
        /// length header, plus the index times the element size. An Int64 array at offset 100 puts
        /// index 2 at 100 + 4 + 16 = 120.
        /// </summary>
        bool PeekBooleanArrayElement(int offset, int arrayIndex);
        byte PeekByte();
        byte PeekByte(int offset);
        byte[] PeekByteArray(int offset);
        byte PeekByteArrayElement(int offset, int arrayIndex);
        char PeekChar(int offset);
        char PeekChar();
        char[] PeekCharArray();
        char[] PeekCharArray(int offset);
        char PeekCharArrayElement(int offset, int arrayIndex);
        DateTime PeekDateTime();
        DateTime PeekDateTime(int offset);
        DateTime[] PeekDateTimeArray(int offset);
        DateTime[] PeekDateTimeArray();
        DateTime PeekDateTimeArrayElement(int offset, int arrayIndex);
        decimal PeekDecimal();
        decimal PeekDecimal(int offset);
        decimal[] PeekDecimalArray();
        decimal[] PeekDecimalArray(int offset);
        decimal PeekDecimalArrayElement(int offset, int arrayIndex);
        double PeekDouble();
        double PeekDouble(int offset);
        double[] PeekDoubleArray(int offset);
        double[] PeekDoubleArray();
        double PeekDoubleArrayElement(int offset, int arrayIndex);
        Int16 PeekInt16(int offset);
        Int16 PeekInt16();
        Int16[] PeekInt16Array(int offset);
        Int16[] PeekInt16Array();
        Int16 PeekInt16ArrayElement(int offset, int arrayIndex);
        Int32 PeekInt32(int offset);
        Int32 PeekInt32();
        /// <summary>
        /// By CalculateArraySize, a fixed-width array takes the 4-byte header plus the count times
        /// the element size. Three Int32 values occupy 4 + 3 * 4 = 16 bytes from the given offset.
        /// </summary>
        Int32[] PeekInt32Array(int offset);
        Int32[] PeekInt32Array();
        Int32 PeekInt32ArrayElement(int offset, int arrayIndex);
        Int64 PeekInt64();
        Int64 PeekInt64(int offset);
        Int64[] PeekInt64Array(int offset);
        Int64[] PeekInt64Array();
        Int64 PeekInt64ArrayElement(int offset, int arrayIndex);
        /// <summary>
        /// TObject must be a reference type. The converter is the only thing that turns the stored
        /// bytes back into an instance, so it has to match the one used when the value was poked.
        /// </summary>
        TObject PeekObject<TObject>(int offset, IXObjectByteConverter<TObject> converter) where TObject : class;

        TObject[] PeekObjectArray<TObject>(int offset, IXObjectByteConverter<TObject> converter) where TObject : class;
        TObject PeekObjectArrayElement<TObject>(int offset, int arrayIndex, IXObjectByteConverter<TObject> converter) where TObject : class;
        /// <summary>
        /// maxObjectSize sets the size of the slot. GetObjectElementSize makes a slot its 4-byte
        /// header plus that maximum, so a 16-byte maximum takes 20 bytes.
        /// </summary>
        void PokeObject<TObject>(int offset, int maxObjectSize, TObject value, IXObjectByteConverter<TObject> converter) where TObject : class;

        /// <summary>
        /// GetObjectArraySize adds an 8-byte header (the array length plus the maximum data length)
        /// to one slot per element, so 5 elements of up to 16 bytes give 8 + 5 * 20 = 108.
        /// GetObjectArrayElementDataOffset for index 2 at offset 0 gives 4 + 8 + 2 * 20 = 52, which
        /// skips the element's own header.
        /// </summary>
        void PokeObjectArray<TObject>(int offset, int maxObjectSize, TObject[] valueArray, int maxArrayLength, IXObjectByteConverter<TObject> converter) where TObject : class;
        void PokeObjectArrayElement<TObject>(int offset, int maxObjectDataLength, TObject value, int arrayIndex, int maxArrayLength, IXObjectByteConverter<TObject> converter) where TObject : class;

        object PeekSerializableObject(int offset);
        object PeekSerializableObject();
        byte[] PeekRawBytes();
        byte[] PeekRawBytes(int offset, int length);
        /// <summary>
        /// XFixedByteBuffer.PeekByteBuffer and PeekFixedByteBuffer call this overload with safePeek
        /// false and wrap the returned bytes in a new buffer.
        /// </summary>
        byte[] PeekRawBytes(int offset, int length, bool safePeek);
        Single PeekSingle(int offset);
        Single PeekSingle();
        float[] PeekSingleArray();
        float[] PeekSingleArray(int offset);
        float PeekSingleArrayElement(int offset, int arrayIndex);
        /// <summary>
        /// CalculateStringSize counts a 4-byte header plus two bytes per char, so a five-char
        /// string takes 4 + 10 = 14 bytes.
        /// </summary>
        string PeekString();
        string PeekString(int offset);
        string PeekString(int offset, bool safePeek);

        /// <summary>
        /// String arrays give every element the same width. CalculateStringArraySize uses an 8-byte
        /// header (the array length plus the max string length) and one string slot per element, so
        /// three strings of up to 10 chars take 8 + 3 * 24 = 80 bytes.
        /// CalculateStringArrayItemOffset places index 1 at offset + 8 + 24.
        /// </summary>
        string[] PeekStringArray(int offset);
        string PeekStringArrayElement(int offset, int arrayIndex);
        UInt16 PeekUInt16(int offset);
        UInt16 PeekUInt16();
        UInt16[] PeekUInt16Array();
        UInt16[] PeekUInt16Array(int offset);
        UInt16 PeekUInt16ArrayElement(int offset, int arrayIndex);
        UInt32 PeekUInt32();
        UInt32 PeekUInt32(int offset);
        uint[] PeekUInt32Array();
        uint[] PeekUInt32Array(int offset);
        uint PeekUInt32ArrayElement(int offset, int arrayIndex);
        UInt64 PeekUInt64();
        UInt64 PeekUInt64(int offset);
        UInt64[] PeekUInt64Array(int offset);
        UInt64[] PeekUInt64Array();
        UInt64 PeekUInt64ArrayElement(int offset, int arrayIndex);

        void PokeBoolean(int offset, bool value);
        void PokeBooleanArray(int offset, bool[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeBooleanArray(int offset, bool[] valueArray);
        void PokeBooleanArrayElement(int offset, int arrayIndex, bool value);
        void PokeByte(int offset, byte value);
        void PokeByteArray(int offset, byte[] valueArray);
        void PokeByteArray(int offset, byte[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeByteArrayElement(int offset, int arrayIndex, byte value);
        void PokeChar(int offset, char value);
        void PokeCharArray(int offset, char[] valueArray);
        void PokeCharArray(int offset, char[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeCharArrayElement(int offset, int arrayIndex, char value);
        void PokeDateTime(int offset, DateTime value);
        void PokeDateTimeArray(int offset, DateTime[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeDateTimeArray(int offset, DateTime[] valueArray);
        void PokeDateTimeArrayElement(int offset, int arrayIndex, DateTime value);
        void PokeDecimal(int offset, decimal value);
        void PokeDecimalArray(int offset, decimal[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeDecimalArray(int offset, decimal[] valueArray);
        void PokeDecimalArrayElement(int offset, int arrayIndex, decimal value);
        void PokeDouble(int offset, double value);
        void PokeDoubleArray(int offset, double[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeDoubleArray(int offset, double[] valueArray);
        void PokeDoubleArrayElement(int offset, int arrayIndex, double value);
        void PokeInt16(int offset, short value);
        void PokeInt16Array(int offset, short[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeInt16Array(int offset, short[] valueArray);
        void PokeInt16ArrayElement(int offset, int arrayIndex, short value);
        void PokeInt32(int offset, int value);
        void PokeInt32Array(int offset, int[] valueArray);
        void PokeInt32Array(int offset, int[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeInt32ArrayElement(int offset, int arrayIndex, int value);
        void PokeInt64(int offset, Int64 value);
        void PokeInt64Array(int offset, Int64[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeInt64Array(int offset, Int64[] valueArray);
        void PokeInt64ArrayElement(int offset, int arrayIndex, Int64 value);
        void PokeSerializableObject(int offset, int maxObjectSize, object value);
        void PokeSerializableObjectArray(int offset, object[] valueArray, int maxObjectSize, int maxArrayLength);
        void PokeRawBytes(byte[] bytes, int sourceOffset, int destinationOffset, int count);
        void PokeRawBytes(int offset, int count, byte[] bytes);
        void PokeRawBytes(int offset, byte[] bytes);
        void PokeSingle(int offset, float value);
        void PokeSingleArray(int offset, float[] valueArray);
        void PokeSingleArray(int offset, float[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeSingleArrayElement(int offset, int arrayIndex, float value);
        void PokeString(int offset, string value, int maxStringLength, bool truncateString);
        void PokeString(int offset, string value);
        /// <summary>
        /// maxStringLength sets one slot width shared by every element and is counted in chars, so
        /// each slot is 4 + 2 * maxStringLength bytes under the helper arithmetic.
        /// </summary>
        void PokeStringArray(int offset, string[] valueArray, int maxStringLength);
        void PokeStringArray(int offset, string[] valueArray, int maxStringLength, int maxArrayLength, bool truncateArray);
        void PokeStringArrayElement(int offset, int arrayIndex, string value);
        void PokeUInt16(int offset, UInt16 value);
        void PokeUInt16Array(int offset, UInt16[] valueArray);
        void PokeUInt16Array(int offset, UInt16[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeUInt16ArrayElement(int offset, int arrayIndex, UInt16 value);
        void PokeUInt32(int offset, UInt32 value);
        void PokeUInt32Array(int offset, UInt32[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeUInt32Array(int offset, UInt32[] valueArray);
        void PokeUInt32ArrayElement(int offset, int arrayIndex, UInt32 value);
        void PokeUInt64(int offset, UInt64 value);
        void PokeUInt64Array(int offset, UInt64[] valueArray);
        void PokeUInt64Array(int offset, UInt64[] valueArray, int maxArrayLength, bool truncateArray);
        void PokeUInt64ArrayElement(int offset, int arrayIndex, UInt64 value);
        /// <summary>
        /// Unlike Peek and Poke, the Read and Write members take no offset, so their position comes
        /// from the buffer's own state and not from the caller.
        /// </summary>
        bool ReadBoolean();
        byte ReadByte();
        byte[] ReadByteArray();
        char ReadChar();
        DateTime ReadDateTime();
        decimal ReadDecimal();
        double ReadDouble();
        Int16 ReadInt16();
        int ReadInt32();
        Int64 ReadInt64();
        object ReadObject();
        byte[] ReadRawBytes();
        byte[] ReadRawBytes(int length);
        byte[] ReadRawBytes(int length, bool safeRead);
        float ReadSingle();
        string ReadString();
        string ReadString(bool safeRead);
        UInt16 ReadUInt16();
        UInt32 ReadUInt32();
        UInt64 ReadUInt64();
        void ReclaimCapacity();
        int RemainingCapacity { get; }

        void ResetBuffer(bool zeroBuffer);
        int Tail { get; }
        /// <summary>
        /// Indexes single bytes by offset, the same addressing the Peek and Poke members use.
        /// </summary>
        byte this[int offset] { get; set; }
        byte[] ToByteArray();
        int WastedCapacity { get; }
        void WriteBoolean(bool value);
        void WriteBooleanArray(bool[] valueArray);
        void WriteByte(byte value);
        void WriteByteArray(byte[] byteArray, int maxArrayLength, bool truncateArray);
        void WriteByteArray(byte[] byteArray);
        void WriteChar(char value);
        void WriteCharArray(char[] valueArray);
        void WriteDateTime(DateTime value);
        void WriteDateTimeArray(DateTime[] valueArray);
        void WriteDecimal(decimal value);
        void WriteDecimalArray(decimal[] valueArray);
        void WriteDouble(double value);
        void WriteDoubleArray(double[] valueArray);
        void WriteInt16(short value);
        void WriteInt16Array(short[] valueArray);
        void WriteInt32(int value);
        void WriteInt32Array(int[] valueArray);
        void WriteInt64(Int64 value);
        void WriteInt64Array(Int64[] valueArray);
        void WriteObject(object value);
        void WriteRawBytes(byte[] bytes, int count);
        void WriteRawBytes(byte[] bytes);
        void WriteRawBytes(byte[] bytes, int sourceOffset, int count);
        void WriteSingle(float value);
        void WriteSingleArray(float[] valueArray);
        void WriteString(string value, int maxLength, bool truncate);
        void WriteString(string value);
        void WriteUInt16(UInt16 value);
        void WriteUInt16Array(UInt16[] valueArray);
        void WriteUInt32(UInt32 value);
        void WriteUInt32Array(UInt32[] valueArray);
        void WriteUInt64(UInt64 value);
        void WriteUInt64Array(UInt64[] valueArray);
        void ZeroBuffer(bool resetBuffer);
    }

    /// <summary>
    /// Pairs a conversion to bytes with its inverse. A value read back through the object members
    /// only matches the original if FromByteArray rebuilds what ToByteArray produced.
    /// </summary>
    public interface IXObjectByteConverter<T> where T : class
    {
        T FromByteArray(byte[] bytes);
        byte[] ToByteArray(T value);
    }
}
