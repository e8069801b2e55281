/*
 * Wraps a growable or fixed-size byte store of type T with two cursors, Head and Tail, so typed
 * values can be appended at Tail and consumed from Head like a queue, or read and overwritten in
 * place at absolute offsets. Write methods reserve space by expanding the store and moving Tail,
 * then pass the returned offset to the matching Poke method. Read methods call the matching Peek
 * at Head and then move Head past the value. Peek and Poke never move the cursors and accept only
 * offsets inside the live range from Head to Tail. Arrays, strings and objects carry length
 * headers whose sizes and element offsets come from XByteStoreBufferHelpers. Fixed-size stores
 * start with Tail at their full length and reject any cursor move, so their values go through Peek
 * and Poke, and Read and Write throw.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace BrisaLio.Core.ByteBuffers
{
    /// <summary>
    /// The buffer creates T itself, so T needs a public parameterless constructor. Offsets passed
    /// to Peek and Poke are absolute store offsets, not offsets relative to Head; only the indexer
    /// counts from Head.
    /// </summary>
    [Serializable]
    public class XByteStoreBuffer<T> : IXByteStoreBuffer, IEnumerable, IDisposable
        where T : IXByteStore
    {
        #region Fields

        /// <summary>
        /// Growth step used by Expand, as a percent of the current Capacity; the setter keeps it
        /// between 10 and 500.
        /// </summary>
        private int _expansionPercentage = 100;
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization this field is null and the
        /// Formatter property creates a new BinaryFormatter on first use.
        /// </summary>
        [NonSerialized]
        private IFormatter _formatter = new BinaryFormatter();
        /// <summary>
        /// The owned store. It is null until InitializeByteStoreBuffer runs and null again after
        /// Dispose.
        /// </summary>
        private T _byteStore;
        /// <summary>
        /// Absolute offset of the first unread byte; the bytes before it are consumed space,
        /// reported as WastedCapacity.
        /// </summary>
        private int _head;
        /// <summary>
        /// Absolute offset just past the last written byte. The live data runs from Head up to
        /// Tail, and Tail never exceeds Capacity.
        /// </summary>
        private int _tail;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies count bytes starting at sourceArray[sourceOffset] into a new store of count
        /// bytes. On a fixed-size store Tail already equals count, so the bytes are poked at offset
        /// 0. On a growable store Tail starts at 0, so the bytes are appended with WriteRawBytes,
        /// which moves Tail to count.
        /// </summary>
        public XByteStoreBuffer(byte[] sourceArray, int sourceOffset, int count, string bufferName)
            : this(count, bufferName)
        {
            if (IsFixedSize)
            {
                PokeRawBytes(sourceArray, sourceOffset, 0, count);
            }
            else
            {
                WriteRawBytes(sourceArray, sourceOffset, count);
            }
        }

        /// <summary>
        /// Works like the constructor above with the source starting at index 0: the store is sized
        /// to count and the first count bytes of byteArray become its data.
        /// </summary>
        public XByteStoreBuffer(byte[] byteArray, int count, string bufferName)
            : this(count, bufferName)
        {
            if (IsFixedSize)
            {
                PokeRawBytes(0, count, byteArray);
            }
            else
            {
                WriteRawBytes(byteArray, 0, count);
            }
        }

        /// <summary>
        /// byteArray.Length becomes the store size and goes through the same length check as any
        /// other size. A null byteArray throws NullReferenceException in the constructor
        /// initializer, before any store is created.
        /// </summary>
        public XByteStoreBuffer(byte[] byteArray, string bufferName)
            : this(byteArray.Length, bufferName)
        {
            if (IsFixedSize)
            {
                PokeRawBytes(0, byteArray);
            }
            else
            {
                WriteRawBytes(byteArray, 0, byteArray.Length);
            }
        }
        /// <summary>
        /// Creates and opens the store at once. A fixed-size store starts full, with Tail equal to
        /// length, and a growable one starts empty.
        /// </summary>
        public XByteStoreBuffer(int length, string bufferName)
        {
            InitializeByteStoreBuffer(length, bufferName);
        }

        /// <summary>
        /// Leaves the store null. InitializeByteStoreBuffer must be called before the members that
        /// dereference the store, which are nearly all of them.
        /// </summary>
        public XByteStoreBuffer()
        {
        }

        /// <summary>
        /// Unnamed buffer with a store of the given size.
        /// </summary>
        public XByteStoreBuffer(int length) : this(length, string.Empty) { }

        /// <summary>
        /// Unnamed buffer loaded with the contents of byteArray.
        /// </summary>
        public XByteStoreBuffer(byte[] byteArray) : this(byteArray, string.Empty) { }

        /// <summary>
        /// Can succeed only once per instance; a second call throws InvalidOperationException
        /// naming the buffer. The length is checked against a minimum of 1 before T is created.
        /// Activator.CreateInstance needs a public parameterless constructor on T. Open receives
        /// both the size and the name, and the store itself decides whether it is fixed-size; Tail
        /// is set only after that answer is available.
        /// </summary>
        public void InitializeByteStoreBuffer(int length, string bufferName)
        {
            if (_byteStore != null)
            {
                throw new InvalidOperationException(string.Format("Byte Store Buffer '{0}' has already been initialized", bufferName));
            }

            XArgumentChecker.ThrowIfLessThan(1, length, "length");

            _byteStore = (T)Activator.CreateInstance(typeof(T));
            _byteStore.Open(length, bufferName);

            // A fixed-size store counts all of its bytes as data from the start because its Tail
            // can never be moved afterwards. For example, length 64 gives Head 0, Tail 64 and
            // DataLength 64.
            if (IsFixedSize)
            {
                _tail = length;
            }
        }

        #endregion

        #region IByteStoreBuffer

        /// <summary>
        /// Delegates locking to the store; the method is virtual, so derived buffers may override
        /// it.
        /// </summary>
        public virtual bool Lock()
        {
            return _byteStore.Lock();
        }

        /// <summary>
        /// Releases the store's lock; it is virtual like Lock so an override can keep the two
        /// paired.
        /// </summary>
        public virtual void Unlock()
        {
            _byteStore.Unlock();
        }

        /// <summary>
        /// The store's full length, including consumed bytes before Head and free bytes after Tail.
        /// </summary>
        public int Capacity
        {
            get { return _byteStore.Length; }
        }

        /// <summary>
        /// Reported by the store. It decides whether Tail starts at the full length and whether
        /// cursor moves and Expand are refused.
        /// </summary>
        public bool IsFixedSize
        {
            get { return _byteStore.IsFixedSize; }
        }

        /// <summary>
        /// Bytes still to be read; for example, Head 10 and Tail 30 give 20.
        /// </summary>
        public int DataLength
        {
            get { return _tail - _head; }
        }

        /// <summary>
        /// Values are clamped rather than rejected: setting 5 stores 10, setting 900 stores 500,
        /// and setting 250 stores 250.
        /// </summary>
        public int ExpansionPercentage
        {
            get { return _expansionPercentage; }
            set
            {
                if (value < 10)
                {
                    _expansionPercentage = 10;
                }
                else if (value > 500)
                {
                    _expansionPercentage = 500;
                }
                else
                {
                    _expansionPercentage = value;
                }
            }
        }

        /// <summary>
        /// Used by the parameterless object Read and Write overloads and by the serializable-object
        /// Peek and Poke methods. It is re-created when null, which covers both a deserialized
        /// buffer and a caller that assigns null.
        /// </summary>
        public IFormatter Formatter
        {
            get
            {
                if (_formatter == null)
                {
                    _formatter = new BinaryFormatter();
                }

                return _formatter;
            }
            set { _formatter = value; }
        }

        /// <summary>
        /// An absolute offset. Pass it to the offset-taking Peek methods to look at the next unread
        /// value.
        /// </summary>
        public int Head
        {
            get { return _head; }
        }

        /// <summary>
        /// Gives derived classes the store for operations this class does not wrap.
        /// </summary>
        protected IXByteStore InnerByteStore
        {
            get { return _byteStore; }
        }

        /// <summary>
        /// True whenever Head equals Tail, which after AdjustHead or AdjustTail means both are 0.
        /// </summary>
        public bool IsEmpty
        {
            get { return DataLength == 0; }
        }

        /// <summary>
        /// The name given to the store when it was opened.
        /// </summary>
        public string Name
        {
            get { return _byteStore.Name; }
        }

        /// <summary>
        /// Counts free bytes after Tail only. Bytes before Head are not included until
        /// ReclaimCapacity moves the data down.
        /// </summary>
        public int RemainingCapacity
        {
            get { return Capacity - _tail; }
        }

        /// <summary>
        /// An absolute offset. Write methods reserve new values starting here.
        /// </summary>
        public int Tail
        {
            get { return _tail; }
        }

        /// <summary>
        /// Offsets here count from Head, unlike the Peek and Poke methods. With Head 10 and Tail
        /// 20, this[3] reads store byte 13, and this[10] throws ArgumentOutOfRangeException because
        /// 20 is not below Tail.
        /// </summary>
        public byte this[int offset]
        {
            get
            {
                offset += _head;
                if (offset >= _tail)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return _byteStore.PeekByte(offset);
            }
            // Writes in place through the same Head-relative mapping; it never moves Head or Tail.
            set
            {
                offset += _head;
                if (offset >= _tail)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _byteStore.PokeByte(offset, value);
            }
        }

        /// <summary>
        /// Equal to Head: the consumed prefix that ReclaimCapacity can turn back into
        /// RemainingCapacity.
        /// </summary>
        public int WastedCapacity
        {
            get { return _head; }
        }

        /// <summary>
        /// Moves the read cursor by deltaHead, forward when positive and back when negative, within
        /// 0 to Tail. Fixed-size buffers throw here, which is why the Read methods fail on them.
        /// When Head meets Tail, both reset to 0, so a fully drained buffer reuses its space from
        /// the start without ReclaimCapacity. For example, Head 16, Tail 20 and deltaHead 4 end
        /// with Head 0 and Tail 0.
        /// </summary>
        public void AdjustHead(int deltaHead)
        {
            if (IsFixedSize)
            {
                throw new XByteStoreBufferException("The Head cannot be adjusted on a fixed size Byte Store Buffer.");
            }

            if (_head + deltaHead < 0)
            {
                throw new XByteStoreBufferException("Attempted to adjust the Head before the beginning of the buffer.");
            }

            if (_head + deltaHead > _tail)
            {
                throw new XByteStoreBufferException("Attempted to adjust the Head to an offset greater than the Tail.");
            }

            _head += deltaHead;

            if (DataLength == 0)
            {
                _head = 0;
                _tail = 0;
            }
        }

        /// <summary>
        /// Moves the write cursor within the range Head to Capacity. It only checks against the
        /// current Capacity, so any growth must come from Expand first. Write methods call it to
        /// claim space before poking. ReclaimCapacity calls it with a negative delta to shift Tail
        /// down. The same reset to 0 happens when Tail falls back onto Head.
        /// </summary>
        public void AdjustTail(int deltaTail)
        {
            if (IsFixedSize)
            {
                throw new XByteStoreBufferException("The Tail cannot be adjusted on a fixed size Byte Store Buffer.");
            }

            if (_tail + deltaTail > Capacity)
            {
                throw new XByteStoreBufferException("Attempted to adjust the Tail beyond the end of the buffer.");
            }

            if (_tail + deltaTail < _head)
            {
                throw new XByteStoreBufferException("Attempted to adjust the Tail to an offset before the Head.");
            }

            _tail += deltaTail;

            if (DataLength == 0)
            {
                _head = 0;
                _tail = 0;
            }
        }

        /// <summary>
        /// Makes RemainingCapacity at least minimumToExpand, and does nothing on fixed-size
        /// buffers, so later AdjustTail calls there still throw. Compacting is tried first when the
        /// consumed prefix plus the free tail is enough. For example, with Capacity 100, Head 40,
        /// Tail 90 and minimum 30, remaining is 10 and wasted is 40, so the 50 live bytes move to
        /// offset 0 and 50 bytes become free without growing.
        /// </summary>
        public void Expand(int minimumToExpand)
        {
            if (IsFixedSize)
            {
                return;
            }

            if (RemainingCapacity < minimumToExpand && WastedCapacity + RemainingCapacity >= minimumToExpand)
            {
                ReclaimCapacity();
            }

            // Each round grows Capacity by ExpansionPercentage percent, at least 1 byte, and
            // repeats until there is room. Capacity 100 at 100 percent becomes 200. Capacity 5 at
            // 10 percent gives 0.5, which truncates to 0, and Math.Max lifts the step to 1, giving
            // 6. The loop ends only once the store's Length has grown enough.
            while (RemainingCapacity < minimumToExpand)
            {
                var expandedCapacity = Capacity + Math.Max(1, (int)(Capacity * (_expansionPercentage / 100f)));
                _byteStore.Expand(expandedCapacity);
            }
        }


        /// <summary>
        /// Disposes the store and drops the reference, so a second Dispose does nothing. Any other
        /// member that reaches the store afterwards meets null.
        /// </summary>
        public virtual void Dispose()
        {
            if (_byteStore != null)
            {
                _byteStore.Dispose();
                _byteStore = default(T);
            }
        }

        /// <summary>
        /// Enumerates whatever the store yields; Head and Tail do not limit it here.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _byteStore.GetEnumerator();
        }

        #endregion

        #region IByteStoreBufferPeek

        /// <summary>
        /// The parameterless Peek overloads read at Head and leave the cursors unchanged; the Read
        /// methods wrap them to also consume the value.
        /// </summary>
        public bool PeekBoolean()
        {
            return PeekBoolean(_head);
        }

        /// <summary>
        /// A boolean takes one byte, so the offset range check is the only bounds check needed.
        /// </summary>
        public bool PeekBoolean(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            return _byteStore.PeekBoolean(offset);
        }

        /// <summary>
        /// Reads a boolean array whose header sits at Head.
        /// </summary>
        public bool[] PeekBooleanArray()
        {
            return PeekBooleanArray(_head);
        }

        /// <summary>
        /// Array layout: a header of ArrayHeaderSize bytes whose first Int32 is the element count,
        /// followed by fixed-size elements at offsets from CalculateArrayElementOffset. The header
        /// is checked before the count is read. The count is then used to check that the whole
        /// array ends before Tail, so a count that overruns the data throws before the result array
        /// is allocated.
        /// </summary>
        public bool[] PeekBooleanArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(1, arrayLength));

            var valueArray = new bool[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekBoolean(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 1));
            }

            return valueArray;
        }

        /// <summary>
        /// Element access reads the stored count and allows indexes 0 to count minus 1. The offset
        /// range check happens inside PeekInt32 when the count is read, so the offset must still
        /// lie between Head and Tail.
        /// </summary>
        public bool PeekBooleanArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 1);
            return PeekBoolean(peekOffset);
        }

        /// <summary>
        /// Looks at the next unread byte without consuming it.
        /// </summary>
        public byte PeekByte()
        {
            return PeekByte(_head);
        }

        /// <summary>
        /// A single byte, so only the offset range is checked.
        /// </summary>
        public byte PeekByte(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            return _byteStore.PeekByte(offset);
        }

        /// <summary>
        /// Returns the live data only, from Head up to Tail, not the whole store. On an empty
        /// buffer Head equals Tail, so the offset check throws ArgumentOutOfRangeException instead
        /// of returning an empty array.
        /// </summary>
        public byte[] ToByteArray()
        {
            return PeekRawBytes();
        }

        /// <summary>
        /// Copies DataLength bytes starting at Head.
        /// </summary>
        public byte[] PeekRawBytes()
        {
            return PeekRawBytes(_head, DataLength, false);
        }

        /// <summary>
        /// Strict form: a run that passes Tail throws InvalidOperationException.
        /// </summary>
        public byte[] PeekRawBytes(int offset, int length)
        {
            return PeekRawBytes(offset, length, false);
        }

        /// <summary>
        /// With safePeek the length is cut to what lies before Tail instead of throwing. For
        /// example, Tail 100, offset 90 and length 20 return 10 bytes; without safePeek the same
        /// call throws InvalidOperationException.
        /// </summary>
        public byte[] PeekRawBytes(int offset, int length, bool safePeek)
        {
            _ThrowIfOffsetOutOfRange(offset);
            if (safePeek)
            {
                if (_tail - offset < length)
                {
                    length = _tail - offset;
                }
            }
            else
            {
                _ThrowIfDataExtendsPastTail(offset, length);
            }

            return _byteStore.PeekBytes(offset, length);
        }

        /// <summary>
        /// Returns the arrayLength bytes that follow the header, read in one store call rather than
        /// element by element.
        /// </summary>
        public byte[] PeekByteArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(1, arrayLength));

            return PeekRawBytes(offset + XByteStoreBufferHelpers.ArrayHeaderSize, arrayLength, false);
        }

        /// <summary>
        /// Indexes into a byte array already in the buffer; each element is one byte after the
        /// header.
        /// </summary>
        public byte PeekByteArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 1);
            return PeekByte(peekOffset);
        }

        /// <summary>
        /// Reads the two-byte char at Head.
        /// </summary>
        public char PeekChar()
        {
            return PeekChar(_head);
        }

        /// <summary>
        /// A char occupies two bytes, so both must lie before Tail.
        /// </summary>
        public char PeekChar(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            return _byteStore.PeekChar(offset);
        }

        /// <summary>
        /// Reads a char array whose header sits at Head.
        /// </summary>
        public char[] PeekCharArray()
        {
            return PeekCharArray(_head);
        }

        /// <summary>
        /// Uses the same array layout with two-byte elements. For example, a count of 3 needs
        /// CalculateArraySize(2, 3) bytes from offset.
        /// </summary>
        public char[] PeekCharArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, arrayLength));

            var valueArray = new char[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekChar(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one two-byte element after checking the index against the stored count.
        /// </summary>
        public char PeekCharArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            return PeekChar(peekOffset);
        }

        /// <summary>
        /// Reads at Head the Int64 produced by DateTime.ToBinary and turns it back with FromBinary,
        /// which restores the Kind that ToBinary encoded.
        /// </summary>
        public DateTime PeekDateTime()
        {
            var value = PeekInt64();
            return DateTime.FromBinary(value);
        }

        /// <summary>
        /// The explicit 8-byte check matches what PeekInt64 checks, so a DateTime cut off by Tail
        /// throws InvalidOperationException either way.
        /// </summary>
        public DateTime PeekDateTime(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);

            var value = PeekInt64(offset);
            return DateTime.FromBinary(value);
        }

        /// <summary>
        /// Reads a DateTime array whose header sits at Head.
        /// </summary>
        public DateTime[] PeekDateTimeArray()
        {
            return PeekDateTimeArray(_head);
        }

        /// <summary>
        /// Eight-byte elements, each decoded through PeekDateTime.
        /// </summary>
        public DateTime[] PeekDateTimeArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, arrayLength));

            var valueArray = new DateTime[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekDateTime(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one eight-byte DateTime element after checking the index against the stored count.
        /// </summary>
        public DateTime PeekDateTimeArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            return PeekDateTime(peekOffset);
        }

        /// <summary>
        /// Reads the 16-byte decimal at Head.
        /// </summary>
        public decimal PeekDecimal()
        {
            return PeekDecimal(_head);
        }

        /// <summary>
        /// A decimal occupies 16 bytes, all of which must lie before Tail.
        /// </summary>
        public decimal PeekDecimal(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 16);
            return _byteStore.PeekDecimal(offset);
        }

        /// <summary>
        /// Reads a decimal array whose header sits at Head.
        /// </summary>
        public decimal[] PeekDecimalArray()
        {
            return PeekDecimalArray(_head);
        }

        /// <summary>
        /// 16-byte elements. For example, element 2 starts at CalculateArrayElementOffset(offset,
        /// 2, 16).
        /// </summary>
        public decimal[] PeekDecimalArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(16, arrayLength));

            var valueArray = new decimal[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekDecimal(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 16));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one 16-byte element after checking the index against the stored count.
        /// </summary>
        public decimal PeekDecimalArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 16);
            return PeekDecimal(peekOffset);
        }

        /// <summary>
        /// Reads the eight-byte double at Head.
        /// </summary>
        public double PeekDouble()
        {
            return PeekDouble(_head);
        }

        /// <summary>
        /// A double occupies eight bytes.
        /// </summary>
        public double PeekDouble(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            return _byteStore.PeekDouble(offset);
        }

        /// <summary>
        /// Reads a double array whose header sits at Head.
        /// </summary>
        public double[] PeekDoubleArray()
        {
            return PeekDoubleArray(_head);
        }

        /// <summary>
        /// Eight-byte elements read one at a time through PeekDouble.
        /// </summary>
        public double[] PeekDoubleArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, arrayLength));

            var valueArray = new double[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekDouble(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one eight-byte element after checking the index against the stored count.
        /// </summary>
        public double PeekDoubleArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            return PeekDouble(peekOffset);
        }

        /// <summary>
        /// Reads the two-byte Int16 at Head.
        /// </summary>
        public short PeekInt16()
        {
            return PeekInt16(_head);
        }

        /// <summary>
        /// Two bytes must remain before Tail.
        /// </summary>
        public short PeekInt16(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            return _byteStore.PeekInt16(offset);
        }

        /// <summary>
        /// Reads an Int16 array whose header sits at Head.
        /// </summary>
        public short[] PeekInt16Array()
        {
            return PeekInt16Array(_head);
        }

        /// <summary>
        /// Two-byte elements; the total size is checked before the result array is allocated.
        /// </summary>
        public short[] PeekInt16Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, arrayLength));

            var valueArray = new short[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekInt16(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one two-byte element after checking the index against the stored count.
        /// </summary>
        public short PeekInt16ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            return PeekInt16(peekOffset);
        }

        /// <summary>
        /// Reads the four-byte Int32 at Head. Array, string and object headers are read through
        /// this method too.
        /// </summary>
        public int PeekInt32()
        {
            return PeekInt32(_head);
        }

        /// <summary>
        /// Four bytes must remain before Tail. Every header read in this class relies on this
        /// check.
        /// </summary>
        public int PeekInt32(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            return _byteStore.PeekInt32(offset);
        }

        /// <summary>
        /// Reads an Int32 array whose header sits at Head.
        /// </summary>
        public int[] PeekInt32Array()
        {
            return PeekInt32Array(_head);
        }

        /// <summary>
        /// Four-byte elements. For example, a count of 4 needs CalculateArraySize(4, 4) bytes from
        /// offset.
        /// </summary>
        public int[] PeekInt32Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, arrayLength));

            var valueArray = new int[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekInt32(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one four-byte element after checking the index against the stored count.
        /// </summary>
        public int PeekInt32ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            return PeekInt32(peekOffset);
        }

        /// <summary>
        /// Reads the eight-byte Int64 at Head.
        /// </summary>
        public long PeekInt64()
        {
            return PeekInt64(_head);
        }

        /// <summary>
        /// Eight bytes must remain before Tail.
        /// </summary>
        public long PeekInt64(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            return _byteStore.PeekInt64(offset);
        }

        /// <summary>
        /// Reads an Int64 array whose header sits at Head.
        /// </summary>
        public long[] PeekInt64Array()
        {
            return PeekInt64Array(_head);
        }

        /// <summary>
        /// Eight-byte elements, each read through PeekInt64.
        /// </summary>
        public long[] PeekInt64Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, arrayLength));

            var valueArray = new Int64[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekInt64(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one eight-byte element after checking the index against the stored count.
        /// </summary>
        public long PeekInt64ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            return PeekInt64(peekOffset);
        }

        /// <summary>
        /// Reads an object whose size header sits at Head.
        /// </summary>
        public object PeekSerializableObject()
        {
            return PeekSerializableObject(_head);
        }

        /// <summary>
        /// Object layout: an Int32 byte count at offset, then that many bytes starting at offset
        /// plus ObjectHeaderSize. The bytes are deserialized with the Formatter property, so the
        /// reader's formatter must understand what the writer produced. Bounds are checked by the
        /// inner PeekInt32 and PeekRawBytes calls.
        /// </summary>
        public object PeekSerializableObject(int offset)
        {
            var maxObjectSize = PeekInt32(offset);
            var bytes = PeekRawBytes(offset + XByteStoreBufferHelpers.ObjectHeaderSize, maxObjectSize, false);
            return Formatter.Deserialize(new MemoryStream(bytes));
        }

        /// <summary>
        /// Object-array layout: the element count header, a maximum data length per element read
        /// from GetObjectArrayMaxDataLengthOffset, and fixed slots that GetObjectArrayElementOffset
        /// locates from that maximum, so any element can be found without reading the ones before
        /// it. Each slot holds its own object header with the real byte count.
        /// </summary>
        public object[] PeekSerializableObjectArray(int offset)
        {
            var arrayLength = _PeekArrayLength(offset);
            var valueArray = new object[arrayLength];

            var maxObjectSize = _PeekObjectArrayMaxDataLength(offset);
            for (var i = 0; i < arrayLength; i++)
            {
                var localOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, i, maxObjectSize);
                valueArray[i] = PeekSerializableObject(localOffset);
            }

            return valueArray;
        }

        /// <summary>
        /// Uses the same layout as PeekSerializableObject, but the caller's converter decodes the
        /// bytes instead of a formatter.
        /// </summary>
        public TObject PeekObject<TObject>(int offset, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            var maxObjectSize = PeekInt32(offset);
            var bytes = PeekRawBytes(offset + XByteStoreBufferHelpers.ObjectHeaderSize, maxObjectSize, false);
            return converter.FromByteArray(bytes);
        }

        /// <summary>
        /// Validates the header and then the total size from GetObjectArraySize before decoding
        /// each slot with the converter.
        /// </summary>
        public TObject[] PeekObjectArray<TObject>(int offset, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ObjectArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            var maxObjectSize = _PeekObjectArrayMaxDataLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.GetObjectArraySize(maxObjectSize, arrayLength));

            var valueArray = new TObject[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                var localOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, i, maxObjectSize);
                valueArray[i] = this.PeekObject(localOffset, converter);
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one slot of an object array. The slot offset is computed directly from arrayIndex
        /// and the stored per-slot maximum, and the reads inside PeekObject must stay between Head
        /// and Tail.
        /// </summary>
        public TObject PeekObjectArrayElement<TObject>(int offset, int arrayIndex, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ObjectArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            var maxObjectSize = _PeekObjectArrayMaxDataLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.GetObjectArraySize(maxObjectSize, arrayLength));

            var localOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, arrayIndex, maxObjectSize);

            return this.PeekObject(localOffset, converter);
        }

        /// <summary>
        /// Reads the four-byte float at Head.
        /// </summary>
        public float PeekSingle()
        {
            return PeekSingle(_head);
        }

        /// <summary>
        /// A float occupies four bytes.
        /// </summary>
        public float PeekSingle(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            return _byteStore.PeekSingle(offset);
        }

        /// <summary>
        /// Reads a float array whose header sits at Head.
        /// </summary>
        public float[] PeekSingleArray()
        {
            return PeekSingleArray(_head);
        }

        /// <summary>
        /// Four-byte elements read one at a time through PeekSingle.
        /// </summary>
        public float[] PeekSingleArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, arrayLength));

            var valueArray = new float[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekSingle(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one four-byte element after checking the index against the stored count.
        /// </summary>
        public float PeekSingleArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            return PeekSingle(peekOffset);
        }

        /// <summary>
        /// Reads the string whose header sits at Head, in strict mode.
        /// </summary>
        public string PeekString()
        {
            return PeekString(_head);
        }

        /// <summary>
        /// Strict form: a string cut off by Tail throws InvalidOperationException.
        /// </summary>
        public string PeekString(int offset)
        {
            return PeekString(offset, false);
        }

        /// <summary>
        /// String layout: an Int32 count of chars at offset, then UTF-16 bytes (Encoding.Unicode)
        /// at offset plus StringHeaderSize, two per char. For example, "abc" is a count of 3
        /// followed by 6 bytes. A count of 0 returns string.Empty without touching the data area.
        /// With safePeek the data read stops at Tail instead of throwing.
        /// </summary>
        public string PeekString(int offset, bool safePeek)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.StringHeaderSize);

            var maxStringLength = PeekInt32(offset);
            var stringBytes = maxStringLength == 0
                                  ? string.Empty
                                  : Encoding.Unicode.GetString(PeekRawBytes(offset + XByteStoreBufferHelpers.StringHeaderSize,
                                                                      maxStringLength * sizeof(char),
                                                                      safePeek));
            return stringBytes;
        }

        /// <summary>
        /// String-array layout: the element count, then at offset plus ArrayHeaderSize an Int32
        /// maximum string length. Every element occupies a slot of CalculateStringSize(max) bytes
        /// located by CalculateStringArrayItemOffset, whatever its actual length. Each slot is read
        /// with PeekString, which uses the slot's own stored count.
        /// </summary>
        public string[] PeekStringArray(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.StringArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            var maxStringLength = _PeekStringArrayMaxStringLength(offset);
            var stringSize = XByteStoreBufferHelpers.CalculateStringSize(maxStringLength);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateStringArraySize(maxStringLength, arrayLength));

            var valueArray = new string[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekString(XByteStoreBufferHelpers.CalculateStringArrayItemOffset(offset, i, stringSize));
            }

            return valueArray;
        }

        /// <summary>
        /// Checks the index against the stored count, then checks that the whole target slot ends
        /// before Tail before reading it.
        /// </summary>
        public string PeekStringArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.StringArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var maxStringLength = _PeekStringArrayMaxStringLength(offset);
            var peekOffset = XByteStoreBufferHelpers.CalculateStringArrayItemOffset(offset,
                                                                                    arrayIndex,
                                                                                    XByteStoreBufferHelpers.CalculateStringSize(maxStringLength));

            _ThrowIfDataExtendsPastTail(peekOffset, XByteStoreBufferHelpers.CalculateStringSize(maxStringLength));
            return PeekString(peekOffset);
        }

        /// <summary>
        /// Reads the two-byte UInt16 at Head.
        /// </summary>
        public ushort PeekUInt16()
        {
            return PeekUInt16(_head);
        }

        /// <summary>
        /// Two bytes must remain before Tail.
        /// </summary>
        public ushort PeekUInt16(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            return _byteStore.PeekUInt16(offset);
        }

        /// <summary>
        /// Reads a UInt16 array whose header sits at Head.
        /// </summary>
        public ushort[] PeekUInt16Array()
        {
            return PeekUInt16Array(_head);
        }

        /// <summary>
        /// Two-byte unsigned elements, laid out like Int16 arrays.
        /// </summary>
        public ushort[] PeekUInt16Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, arrayLength));

            var valueArray = new ushort[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekUInt16(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one two-byte element after checking the index against the stored count.
        /// </summary>
        public ushort PeekUInt16ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            return PeekUInt16(peekOffset);
        }

        /// <summary>
        /// Reads the four-byte UInt32 at Head.
        /// </summary>
        public uint PeekUInt32()
        {
            return PeekUInt32(_head);
        }

        /// <summary>
        /// Four bytes must remain before Tail.
        /// </summary>
        public uint PeekUInt32(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            return _byteStore.PeekUInt32(offset);
        }

        /// <summary>
        /// Reads a UInt32 array whose header sits at Head.
        /// </summary>
        public uint[] PeekUInt32Array()
        {
            return PeekUInt32Array(_head);
        }

        /// <summary>
        /// Four-byte unsigned elements, laid out like Int32 arrays.
        /// </summary>
        public uint[] PeekUInt32Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, arrayLength));

            var valueArray = new uint[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekUInt32(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one four-byte element after checking the index against the stored count.
        /// </summary>
        public uint PeekUInt32ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            return PeekUInt32(peekOffset);
        }

        /// <summary>
        /// Reads the eight-byte UInt64 at Head.
        /// </summary>
        public ulong PeekUInt64()
        {
            return PeekUInt64(_head);
        }

        /// <summary>
        /// Eight bytes must remain before Tail.
        /// </summary>
        public ulong PeekUInt64(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            return _byteStore.PeekUInt64(offset);
        }

        /// <summary>
        /// Reads a UInt64 array whose header sits at Head.
        /// </summary>
        public ulong[] PeekUInt64Array()
        {
            return PeekUInt64Array(_head);
        }

        /// <summary>
        /// Eight-byte unsigned elements, laid out like Int64 arrays.
        /// </summary>
        public ulong[] PeekUInt64Array(int offset)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, arrayLength));

            var valueArray = new UInt64[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                valueArray[i] = PeekUInt64(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8));
            }

            return valueArray;
        }

        /// <summary>
        /// Reads one eight-byte element after checking the index against the stored count.
        /// </summary>
        public ulong PeekUInt64ArrayElement(int offset, int arrayIndex)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var peekOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            return PeekUInt64(peekOffset);
        }

        #endregion

        #region IByteStoreBufferPoke

        /// <summary>
        /// Poke methods write at an absolute offset inside Head to Tail and never move the cursors,
        /// so the space must already be claimed, either by a Write method's reservation or by a
        /// fixed-size store. True is stored as 1 and false as 0.
        /// </summary>
        public void PokeBoolean(int offset, bool value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _byteStore.PokeByte(offset, (byte)(value ? 1 : 0));
        }

        /// <summary>
        /// Uses the array's own length as the maximum, so nothing is truncated.
        /// </summary>
        public void PokeBooleanArray(int offset, bool[] valueArray)
        {
            PokeBooleanArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// The header count written is maxArrayLength, not the number of supplied values. A later
        /// Peek therefore returns maxArrayLength elements, and slots past the supplied values keep
        /// whatever bytes were already there. A valueArray longer than maxArrayLength throws unless
        /// truncateArray is true.
        /// </summary>
        public void PokeBooleanArray(int offset, bool[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, maxArrayLength + 1);

            _PokeArrayLength(offset, maxArrayLength);

            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeBoolean(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 1), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one element of an array already in the buffer; the index is checked against
        /// its stored count.
        /// </summary>
        public void PokeBooleanArrayElement(int offset, int arrayIndex, bool value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 1);
            PokeBoolean(pokeOffset, value);
        }

        /// <summary>
        /// A single byte, so only the offset range is checked.
        /// </summary>
        public void PokeByte(int offset, byte value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _byteStore.PokeByte(offset, value);
        }

        /// <summary>
        /// Copies all of bytes to offset; the whole run must end before Tail.
        /// </summary>
        public void PokeRawBytes(int offset, byte[] bytes)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, bytes.Length);
            _byteStore.PokeBytes(bytes, 0, offset, bytes.Length);
        }

        /// <summary>
        /// Copies the first count bytes of bytes to offset.
        /// </summary>
        public void PokeRawBytes(int offset, int count, byte[] bytes)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, count);
            _byteStore.PokeBytes(bytes, 0, offset, count);
        }

        /// <summary>
        /// Copies count bytes from bytes[sourceOffset] to destinationOffset. The destination range
        /// is checked against Head and Tail. The constructors and WriteRawBytes use this overload.
        /// </summary>
        public void PokeRawBytes(byte[] bytes, int sourceOffset, int destinationOffset, int count)
        {
            _ThrowIfOffsetOutOfRange(destinationOffset);
            _ThrowIfDataExtendsPastTail(destinationOffset, count);
            _byteStore.PokeBytes(bytes, sourceOffset, destinationOffset, count);
        }

        /// <summary>
        /// Uses the array's own length as the maximum.
        /// </summary>
        public void PokeByteArray(int offset, byte[] valueArray)
        {
            PokeByteArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the header, then at most maxArrayLength bytes in a single raw copy. With
        /// truncateArray, a longer array is cut to its first maxArrayLength bytes.
        /// </summary>
        public void PokeByteArray(int offset, byte[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(1, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            PokeRawBytes(offset + XByteStoreBufferHelpers.ArrayHeaderSize, Math.Min(valueArray.Length, maxArrayLength), valueArray);
        }

        /// <summary>
        /// Overwrites one byte of an existing byte array after checking the index against its
        /// stored count.
        /// </summary>
        public void PokeByteArrayElement(int offset, int arrayIndex, byte value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 1);
            PokeByte(pokeOffset, value);
        }

        /// <summary>
        /// Two bytes must lie before Tail.
        /// </summary>
        public void PokeChar(int offset, char value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            _byteStore.PokeChar(offset, value);
        }

        /// <summary>
        /// Uses the array's own length as the maximum.
        /// </summary>
        public void PokeCharArray(int offset, char[] valueArray)
        {
            PokeCharArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each char into its two-byte slot.
        /// </summary>
        public void PokeCharArray(int offset, char[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeChar(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one char of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeCharArrayElement(int offset, int arrayIndex, char value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            PokeChar(pokeOffset, value);
        }

        /// <summary>
        /// Stored as the eight-byte Int64 from DateTime.ToBinary, which PeekDateTime reverses with
        /// FromBinary.
        /// </summary>
        public void PokeDateTime(int offset, DateTime value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);

            var longValue = value.ToBinary();
            PokeInt64(offset, longValue);
        }

        /// <summary>
        /// Uses the array's own length as the maximum.
        /// </summary>
        public void PokeDateTimeArray(int offset, DateTime[] valueArray)
        {
            PokeDateTimeArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Each element goes through PokeDateTime, so every slot holds a ToBinary value.
        /// </summary>
        public void PokeDateTimeArray(int offset, DateTime[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeDateTime(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one DateTime of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeDateTimeArrayElement(int offset, int arrayIndex, DateTime value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            PokeDateTime(pokeOffset, value);
        }

        /// <summary>
        /// Sixteen bytes must lie before Tail.
        /// </summary>
        public void PokeDecimal(int offset, decimal value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 16);
            _byteStore.PokeDecimal(offset, value);
        }

        public void PokeDecimalArray(int offset, decimal[] valueArray)
        {
            PokeDecimalArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each decimal into its 16-byte slot.
        /// </summary>
        public void PokeDecimalArray(int offset, decimal[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(16, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeDecimal(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 16), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one decimal of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeDecimalArrayElement(int offset, int arrayIndex, decimal value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 16);
            PokeDecimal(pokeOffset, value);
        }

        /// <summary>
        /// Eight bytes must lie before Tail.
        /// </summary>
        public void PokeDouble(int offset, double value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            _byteStore.PokeDouble(offset, value);
        }

        public void PokeDoubleArray(int offset, double[] valueArray)
        {
            PokeDoubleArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each double into its eight-byte slot.
        /// </summary>
        public void PokeDoubleArray(int offset, double[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeDouble(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one double of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeDoubleArrayElement(int offset, int arrayIndex, double value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            PokeDouble(pokeOffset, value);
        }

        /// <summary>
        /// Two bytes must lie before Tail.
        /// </summary>
        public void PokeInt16(int offset, short value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            _byteStore.PokeInt16(offset, value);
        }

        public void PokeInt16Array(int offset, short[] valueArray)
        {
            PokeInt16Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each Int16 into its two-byte slot.
        /// </summary>
        public void PokeInt16Array(int offset, short[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeInt16(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one Int16 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeInt16ArrayElement(int offset, int arrayIndex, short value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            PokeInt16(pokeOffset, value);
        }

        /// <summary>
        /// Four bytes must lie before Tail. Every header written in this class goes through this
        /// method.
        /// </summary>
        public void PokeInt32(int offset, int value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            _byteStore.PokeInt32(offset, value);
        }

        public void PokeInt32Array(int offset, int[] valueArray)
        {
            PokeInt32Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// The loop stops at the smaller of the two lengths, so with truncateArray only the first
        /// maxArrayLength values are written. For example, 5 values with maximum 3 write 3 elements
        /// under a count of 3.
        /// </summary>
        public void PokeInt32Array(int offset, int[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < Math.Min(valueArray.Length, maxArrayLength); i++)
            {
                PokeInt32(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one Int32 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeInt32ArrayElement(int offset, int arrayIndex, int value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            PokeInt32(pokeOffset, value);
        }

        /// <summary>
        /// Eight bytes must lie before Tail.
        /// </summary>
        public void PokeInt64(int offset, long value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            _byteStore.PokeInt64(offset, value);
        }

        public void PokeInt64Array(int offset, long[] valueArray)
        {
            PokeInt64Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each Int64 into its eight-byte slot.
        /// </summary>
        public void PokeInt64Array(int offset, long[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeInt64(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one Int64 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeInt64ArrayElement(int offset, int arrayIndex, long value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            PokeInt64(pokeOffset, value);
        }

        /// <summary>
        /// Serializes value with the Formatter property into a MemoryStream, checks the byte count
        /// against maxObjectDataLength, then writes the count header and the bytes. Only size bytes
        /// are copied from GetBuffer, whose array can be longer than the stream's data. The header
        /// records the real size, so slot bytes beyond it are left untouched.
        /// </summary>
        public void PokeSerializableObject(int offset, int maxObjectDataLength, object value)
        {
            var memoryStream = new MemoryStream();
            Formatter.Serialize(memoryStream, value);

            var size = (Int32)memoryStream.Length;
            _ThrowIfObjectSizeExceedsMax(maxObjectDataLength, size);

            PokeInt32(offset, size);
            PokeRawBytes(offset + XByteStoreBufferHelpers.ObjectHeaderSize, size, memoryStream.GetBuffer());
        }

        /// <summary>
        /// Writes the element count and the per-slot maximum, then each object into its fixed slot
        /// from GetObjectArrayElementOffset. The header count is maxArrayLength even when fewer
        /// objects are supplied.
        /// </summary>
        public void PokeSerializableObjectArray(int offset, object[] valueArray, int maxObjectDataLength,
                                                int maxArrayLength)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(maxObjectDataLength, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            _PokeObjectArrayMaxDataLength(offset, maxObjectDataLength);

            for (var i = 0; i < valueArray.Length; i++)
            {
                var elementOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, i, maxObjectDataLength);
                PokeSerializableObject(elementOffset, maxObjectDataLength, valueArray[i]);
            }
        }

        /// <summary>
        /// Uses the same header-plus-data layout as PokeSerializableObject, with the bytes produced
        /// by the caller's converter. An encoding longer than maxObjectDataLength throws before
        /// anything is written.
        /// </summary>
        public void PokeObject<TObject>(int offset, int maxObjectDataLength, TObject value, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            var bytes = converter.ToByteArray(value);
            var byteCount = bytes.Length;

            _ThrowIfObjectSizeExceedsMax(maxObjectDataLength, byteCount);

            //Write the Object Header
            PokeInt32(offset, byteCount);

            //Write the Object Data
            PokeRawBytes(offset + XByteStoreBufferHelpers.ObjectHeaderSize, byteCount, bytes);
        }

        /// <summary>
        /// Writes the element count and per-slot maximum, then encodes each object into its slot
        /// through PokeObject.
        /// </summary>
        public void PokeObjectArray<TObject>(int offset, int maxObjectDataLength, TObject[] valueArray, int maxArrayLength, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(maxObjectDataLength, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            _PokeObjectArrayMaxDataLength(offset, maxObjectDataLength);

            for (var i = 0; i < valueArray.Length; i++)
            {
                var localOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, i, maxObjectDataLength);
                this.PokeObject(localOffset, maxObjectDataLength, valueArray[i], converter);
            }
        }

        /// <summary>
        /// Writes one slot of an object array without reading its header. The caller supplies
        /// maxObjectDataLength and maxArrayLength, which must match the values the array was
        /// written with for the slot offset to land on a real element. arrayIndex is checked
        /// against maxArrayLength and value against null.
        /// </summary>
        public void PokeObjectArrayElement<TObject>(int offset, int maxObjectDataLength, TObject value, int arrayIndex, int maxArrayLength, IXObjectByteConverter<TObject> converter)
            where TObject : class
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(value, "value");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            XArgumentChecker.ThrowIfGreaterThanOrEqualTo(maxArrayLength, arrayIndex, "arrayIndex");
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(maxObjectDataLength, maxArrayLength));

            var localOffset = XByteStoreBufferHelpers.GetObjectArrayElementOffset(offset, arrayIndex, maxObjectDataLength);
            this.PokeObject(localOffset, maxObjectDataLength, value, converter);
        }

        /// <summary>
        /// Four bytes must lie before Tail.
        /// </summary>
        public void PokeSingle(int offset, float value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            _byteStore.PokeSingle(offset, value);
        }

        public void PokeSingleArray(int offset, float[] valueArray)
        {
            PokeSingleArray(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each float into its four-byte slot.
        /// </summary>
        public void PokeSingleArray(int offset, float[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeSingle(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one float of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeSingleArrayElement(int offset, int arrayIndex, float value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            PokeSingle(pokeOffset, value);
        }

        /// <summary>
        /// A null value is written as an empty string, using the string's own length as the
        /// maximum.
        /// </summary>
        public void PokeString(int offset, string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            PokeString(offset, value, value.Length, true);
        }

        /// <summary>
        /// Too-long values are cut to maxStringLength when truncateString is true and otherwise
        /// throw ArgumentOutOfRangeException. For example, "hello" with maximum 3 stores a count of
        /// 3 and the 6 bytes of "hel". The range check covers the full slot for maxStringLength
        /// chars, while the header holds the actual char count, so a shorter string leaves the rest
        /// of the slot untouched. An empty string writes only its zero count.
        /// </summary>
        public void PokeString(int offset, string value, int maxStringLength, bool truncateString)
        {
            _ThrowIfOffsetOutOfRange(offset);

            if (value == null)
            {
                value = string.Empty;
            }

            if (value.Length > maxStringLength)
            {
                if (truncateString)
                {
                    value = value.Substring(0, maxStringLength);
                }
                else
                {
                    throw new ArgumentOutOfRangeException(null,
                                                          string.Format(
                                                              "String Value '{0}' exceeds the maximum length of {1}",
                                                              value, maxStringLength));
                }
            }

            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateStringSize(maxStringLength));

            var storedStringLength = Math.Min(maxStringLength, value.Length);
            var stringBytes = Encoding.Unicode.GetBytes(value);

            PokeInt32(offset, storedStringLength);
            if (storedStringLength > 0)
            {
                PokeRawBytes(offset + XByteStoreBufferHelpers.StringHeaderSize, storedStringLength * sizeof(char),
                             stringBytes);
            }
        }

        /// <summary>
        /// Uses the array length as the slot count, with over-long strings truncated.
        /// </summary>
        public void PokeStringArray(int offset, string[] valueArray, int maxStringLength)
        {
            PokeStringArray(offset, valueArray, maxStringLength, valueArray.Length, true);
        }

        /// <summary>
        /// Writes the element count and maximum string length, then fills all maxArrayLength slots,
        /// using string.Empty past the end of valueArray, so each slot holds a valid count header.
        /// truncateArray is passed to PokeString as truncateString, so it also decides whether
        /// over-long strings are cut.
        /// </summary>
        public void PokeStringArray(int offset, string[] valueArray, int maxStringLength, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxStringLength, "maxStringLength");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            _PokeArrayLength(offset, maxArrayLength);
            _PokeStringArrayMaxStringLength(offset, maxStringLength);

            var stringSize = XByteStoreBufferHelpers.CalculateStringSize(maxStringLength);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateStringArraySize(maxStringLength, maxArrayLength));

            for (var i = 0; i < maxArrayLength; i++)
            {
                var value = string.Empty;
                if (i < valueArray.Length)
                {
                    value = valueArray[i];
                }

                PokeString(XByteStoreBufferHelpers.CalculateStringArrayItemOffset(offset, i, stringSize), value,
                           maxStringLength, truncateArray);
            }
        }

        /// <summary>
        /// Replaces one string in an existing array. The value is always truncated to the array's
        /// stored maximum, so it cannot spill into the next slot.
        /// </summary>
        public void PokeStringArrayElement(int offset, int arrayIndex, string value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.StringArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var maxStringLength = _PeekStringArrayMaxStringLength(offset);
            var pokeOffset = XByteStoreBufferHelpers.CalculateStringArrayItemOffset(offset,
                                                                                    arrayIndex,
                                                                                    XByteStoreBufferHelpers.CalculateStringSize(maxStringLength));

            _ThrowIfDataExtendsPastTail(pokeOffset, XByteStoreBufferHelpers.CalculateStringSize(maxStringLength));
            PokeString(pokeOffset, value, maxStringLength, true);
        }

        /// <summary>
        /// Two bytes must lie before Tail.
        /// </summary>
        public void PokeUInt16(int offset, ushort value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 2);
            _byteStore.PokeUInt16(offset, value);
        }

        public void PokeUInt16Array(int offset, ushort[] valueArray)
        {
            PokeUInt16Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each UInt16 into its two-byte slot.
        /// </summary>
        public void PokeUInt16Array(int offset, ushort[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(2, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeUInt16(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 2), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one UInt16 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeUInt16ArrayElement(int offset, int arrayIndex, ushort value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 2);
            PokeUInt16(pokeOffset, value);
        }

        /// <summary>
        /// Four bytes must lie before Tail.
        /// </summary>
        public void PokeUInt32(int offset, uint value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 4);
            _byteStore.PokeUInt32(offset, value);
        }

        public void PokeUInt32Array(int offset, uint[] valueArray)
        {
            PokeUInt32Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each UInt32 into its four-byte slot.
        /// </summary>
        public void PokeUInt32Array(int offset, uint[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(4, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeUInt32(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 4), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one UInt32 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeUInt32ArrayElement(int offset, int arrayIndex, uint value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 4);
            PokeUInt32(pokeOffset, value);
        }

        /// <summary>
        /// Eight bytes must lie before Tail.
        /// </summary>
        public void PokeUInt64(int offset, ulong value)
        {
            _ThrowIfOffsetOutOfRange(offset);
            _ThrowIfDataExtendsPastTail(offset, 8);
            _byteStore.PokeUInt64(offset, value);
        }

        public void PokeUInt64Array(int offset, ulong[] valueArray)
        {
            PokeUInt64Array(offset, valueArray, valueArray.Length, false);
        }

        /// <summary>
        /// Writes the count header and then each UInt64 into its eight-byte slot.
        /// </summary>
        public void PokeUInt64Array(int offset, ulong[] valueArray, int maxArrayLength, bool truncateArray)
        {
            _ThrowIfOffsetOutOfRange(offset);
            XArgumentChecker.ThrowIfNull(valueArray, "valueArray");
            XArgumentChecker.ThrowIfLessThan(1, maxArrayLength, "maxArrayLength");
            _ThrowIfArrayLengthExceedsMax(valueArray.Length, maxArrayLength, truncateArray);
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.CalculateArraySize(8, maxArrayLength));

            _PokeArrayLength(offset, maxArrayLength);
            for (var i = 0; i < valueArray.Length; i++)
            {
                PokeUInt64(XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, i, 8), valueArray[i]);
            }
        }

        /// <summary>
        /// Overwrites one UInt64 of an existing array after checking the index against its stored
        /// count.
        /// </summary>
        public void PokeUInt64ArrayElement(int offset, int arrayIndex, ulong value)
        {
            _ThrowIfDataExtendsPastTail(offset, XByteStoreBufferHelpers.ArrayHeaderSize);

            var arrayLength = _PeekArrayLength(offset);
            XArgumentChecker.ThrowIfLessThanZero(arrayIndex, "arrayIndex");
            XArgumentChecker.ThrowIfGreaterThan(arrayLength - 1, arrayIndex, "arrayIndex");

            var pokeOffset = XByteStoreBufferHelpers.CalculateArrayElementOffset(offset, arrayIndex, 8);
            PokeUInt64(pokeOffset, value);
        }

        #endregion

        #region IByteStoreBufferRead

        /// <summary>
        /// Read methods peek at Head first and only then advance it, so a failed peek leaves Head
        /// where it was. Advancing goes through AdjustHead, so reads throw on fixed-size buffers,
        /// and reading the last bytes resets both cursors to 0.
        /// </summary>
        public bool ReadBoolean()
        {
            var value = PeekBoolean(_head);
            AdjustHead(1);
            return value;
        }

        /// <summary>
        /// Consumes one byte.
        /// </summary>
        public byte ReadByte()
        {
            var value = PeekByte(_head);
            AdjustHead(1);
            return value;
        }

        /// <summary>
        /// Consumes all live data in one call.
        /// </summary>
        public byte[] ReadRawBytes()
        {
            return ReadRawBytes(DataLength, true);
        }

        /// <summary>
        /// Strict form: asking for more than DataLength throws before Head moves.
        /// </summary>
        public byte[] ReadRawBytes(int length)
        {
            return ReadRawBytes(length, false);
        }

        /// <summary>
        /// Peeks length bytes at Head, then advances Head by length.
        /// </summary>
        public byte[] ReadRawBytes(int length, bool safeRead)
        {
            var value = PeekRawBytes(_head, length, safeRead);
            AdjustHead(length);
            return value;
        }

        /// <summary>
        /// Advances by the header plus the number of bytes returned.
        /// </summary>
        public byte[] ReadByteArray()
        {
            var value = PeekByteArray(_head);
            AdjustHead(XByteStoreBufferHelpers.ArrayHeaderSize + value.Length);
            return value;
        }

        /// <summary>
        /// Consumes two bytes.
        /// </summary>
        public char ReadChar()
        {
            var value = PeekChar(_head);
            AdjustHead(2);
            return value;
        }

        /// <summary>
        /// Consumes the Int64 written by WriteDateTime and decodes it with FromBinary.
        /// </summary>
        public DateTime ReadDateTime()
        {
            return DateTime.FromBinary(ReadInt64());
        }

        /// <summary>
        /// Consumes 16 bytes.
        /// </summary>
        public decimal ReadDecimal()
        {
            var value = PeekDecimal(_head);
            AdjustHead(16);
            return value;
        }

        /// <summary>
        /// Consumes eight bytes.
        /// </summary>
        public double ReadDouble()
        {
            var value = PeekDouble(_head);
            AdjustHead(8);
            return value;
        }

        /// <summary>
        /// Consumes two bytes.
        /// </summary>
        public short ReadInt16()
        {
            var value = PeekInt16(_head);
            AdjustHead(2);
            return value;
        }

        /// <summary>
        /// Consumes four bytes. ReadObject reads its size header through this method.
        /// </summary>
        public int ReadInt32()
        {
            var value = PeekInt32(_head);
            AdjustHead(4);
            return value;
        }

        /// <summary>
        /// Consumes eight bytes; ReadDateTime builds on this method.
        /// </summary>
        public long ReadInt64()
        {
            var value = PeekInt64(_head);
            AdjustHead(8);
            return value;
        }

        /// <summary>
        /// Deserializes with the Formatter property.
        /// </summary>
        public object ReadObject()
        {
            return ReadObject(Formatter);
        }

        /// <summary>
        /// Reads the layout written by WriteObject: an Int32 byte count is consumed first, then
        /// exactly that many bytes, which are deserialized from a MemoryStream. The count read is
        /// what moves Head, so the next Read starts right after the object.
        /// </summary>
        public object ReadObject(IFormatter formatter)
        {
            var size = ReadInt32();
            var bytes = ReadRawBytes(size, false);
            return formatter.Deserialize(new MemoryStream(bytes));
        }

        /// <summary>
        /// Deserializes with the Formatter property and casts to TObject.
        /// </summary>
        public TObject ReadObject<TObject>()
        {
            return ReadObject<TObject>(Formatter);
        }

        /// <summary>
        /// Works like ReadObject and then casts the result. A mismatched type throws
        /// InvalidCastException after Head has already moved past the object.
        /// </summary>
        public TObject ReadObject<TObject>(IFormatter formatter)
        {
            var size = ReadInt32();
            var bytes = ReadRawBytes(size, false);
            return (TObject)formatter.Deserialize(new MemoryStream(bytes));
        }

        /// <summary>
        /// Consumes four bytes.
        /// </summary>
        public float ReadSingle()
        {
            var value = PeekSingle(_head);
            AdjustHead(4);
            return value;
        }

        /// <summary>
        /// Strict form: a string cut off by Tail throws before Head moves.
        /// </summary>
        public string ReadString()
        {
            return ReadString(false);
        }

        /// <summary>
        /// Advances by CalculateStringSize of the returned length, which matches the space
        /// WriteString(string) reserves for the same string.
        /// </summary>
        public string ReadString(bool safeRead)
        {
            var value = PeekString(_head, safeRead);
            AdjustHead(XByteStoreBufferHelpers.CalculateStringSize(value.Length));
            return value;
        }

        /// <summary>
        /// Consumes two bytes.
        /// </summary>
        public ushort ReadUInt16()
        {
            var value = PeekUInt16(_head);
            AdjustHead(2);
            return value;
        }

        /// <summary>
        /// Consumes four bytes.
        /// </summary>
        public uint ReadUInt32()
        {
            var value = PeekUInt32(_head);
            AdjustHead(4);
            return value;
        }

        /// <summary>
        /// Consumes eight bytes.
        /// </summary>
        public ulong ReadUInt64()
        {
            var value = PeekUInt64(_head);
            AdjustHead(8);
            return value;
        }

        #endregion

        #region IByteStoreBufferManage

        /// <summary>
        /// Moves the live bytes to offset 0 so the consumed prefix becomes free space after Tail.
        /// The bytes are copied out before ZeroStore clears the store, then written back at 0; Head
        /// is set to 0 and Tail lowered by the old Head. For example, Head 40 and Tail 90 end as
        /// Head 0 and Tail 50, with zeros past the new Tail. The final AdjustTail throws on
        /// fixed-size buffers.
        /// </summary>
        public void ReclaimCapacity()
        {
            var length = DataLength;
            var offset = _head;
            var bytes = _byteStore.PeekBytes(offset, length);
            _byteStore.ZeroStore();
            _byteStore.PokeBytes(bytes, 0, 0, length);
            _head = 0;
            AdjustTail(-offset);
        }

        /// <summary>
        /// Empties the buffer by putting both cursors at 0, optionally zeroing the bytes first. On
        /// a fixed-size buffer Tail cannot be moved back up afterwards, so every range-checked Peek
        /// and Poke then throws.
        /// </summary>
        public void ResetBuffer(bool zeroBuffer)
        {
            if (zeroBuffer)
            {
                _byteStore.ZeroStore();
            }

            _head = 0;
            _tail = 0;
        }

        /// <summary>
        /// Write methods reserve the value's size at Tail through _PrepareBufferForWrite and then
        /// poke into the returned offset. The reservation must come first because Poke accepts only
        /// offsets below Tail. On fixed-size buffers the reservation throws.
        /// </summary>
        public void WriteBoolean(bool value)
        {
            var offset = _PrepareBufferForWrite(1);
            PokeBoolean(offset, value);
        }

        /// <summary>
        /// Reserves the header plus one byte per element, as computed by CalculateArraySize.
        /// </summary>
        public void WriteBooleanArray(bool[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(1, valueArray.Length);
            PokeBooleanArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves one byte at Tail and fills it.
        /// </summary>
        public void WriteByte(byte value)
        {
            var offset = _PrepareBufferForWrite(1);
            PokeByte(offset, value);
        }

        /// <summary>
        /// Appends every byte of the array.
        /// </summary>
        public void WriteRawBytes(byte[] bytes)
        {
            WriteRawBytes(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Appends the first count bytes of the array.
        /// </summary>
        public void WriteRawBytes(byte[] bytes, int count)
        {
            WriteRawBytes(bytes, 0, count);
        }

        /// <summary>
        /// Grows the store if needed, claims count bytes at Tail, then copies into the range that
        /// ends at the new Tail. For example, Tail 10 and count 6 copy to offset 10 and leave Tail
        /// at 16.
        /// </summary>
        public void WriteRawBytes(byte[] bytes, int sourceOffset, int count)
        {
            Expand(count);
            AdjustTail(count);
            PokeRawBytes(bytes, sourceOffset, _tail - count, count);
        }

        /// <summary>
        /// Reserves the header plus the bytes themselves.
        /// </summary>
        public void WriteByteArray(byte[] byteArray)
        {
            var offset = _PrepareBufferForWrite(XByteStoreBufferHelpers.ArrayHeaderSize + byteArray.Length);
            PokeByteArray(offset, byteArray);
        }

        /// <summary>
        /// Reserves the full slot for maxArrayLength bytes even when byteArray is shorter.
        /// </summary>
        public void WriteByteArray(byte[] byteArray, int maxArrayLength, bool truncateArray)
        {
            var offset = _PrepareBufferForWrite(XByteStoreBufferHelpers.ArrayHeaderSize + maxArrayLength);
            PokeByteArray(offset, byteArray, maxArrayLength, truncateArray);
        }

        /// <summary>
        /// Reserves two bytes at Tail.
        /// </summary>
        public void WriteChar(char value)
        {
            var offset = _PrepareBufferForWrite(2);
            PokeChar(offset, value);
        }

        /// <summary>
        /// Reserves the header plus two bytes per element.
        /// </summary>
        public void WriteCharArray(char[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(2, valueArray.Length);
            PokeCharArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves the eight bytes of the ToBinary value.
        /// </summary>
        public void WriteDateTime(DateTime value)
        {
            var offset = _PrepareBufferForWrite(8);
            PokeDateTime(offset, value);
        }

        /// <summary>
        /// Reserves the header plus eight bytes per element.
        /// </summary>
        public void WriteDateTimeArray(DateTime[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(8, valueArray.Length);
            PokeDateTimeArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves 16 bytes at Tail.
        /// </summary>
        public void WriteDecimal(decimal value)
        {
            var offset = _PrepareBufferForWrite(16);
            PokeDecimal(offset, value);
        }

        /// <summary>
        /// Reserves the header plus 16 bytes per element.
        /// </summary>
        public void WriteDecimalArray(decimal[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(16, valueArray.Length);
            PokeDecimalArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves eight bytes at Tail.
        /// </summary>
        public void WriteDouble(double value)
        {
            var offset = _PrepareBufferForWrite(8);
            PokeDouble(offset, value);
        }

        /// <summary>
        /// Reserves the header plus eight bytes per element.
        /// </summary>
        public void WriteDoubleArray(double[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(8, valueArray.Length);
            PokeDoubleArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves two bytes at Tail.
        /// </summary>
        public void WriteInt16(short value)
        {
            var offset = _PrepareBufferForWrite(2);
            PokeInt16(offset, value);
        }

        /// <summary>
        /// Reserves the header plus two bytes per element.
        /// </summary>
        public void WriteInt16Array(short[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(2, valueArray.Length);
            PokeInt16Array(offset, valueArray);
        }

        /// <summary>
        /// Reserves four bytes at Tail.
        /// </summary>
        public void WriteInt32(int value)
        {
            var offset = _PrepareBufferForWrite(4);
            PokeInt32(offset, value);
        }

        /// <summary>
        /// Reserves the header plus four bytes per element.
        /// </summary>
        public void WriteInt32Array(int[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(4, valueArray.Length);
            PokeInt32Array(offset, valueArray);
        }

        /// <summary>
        /// Reserves eight bytes at Tail.
        /// </summary>
        public void WriteInt64(long value)
        {
            var offset = _PrepareBufferForWrite(8);
            PokeInt64(offset, value);
        }

        /// <summary>
        /// Reserves the header plus eight bytes per element.
        /// </summary>
        public void WriteInt64Array(long[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(8, valueArray.Length);
            PokeInt64Array(offset, valueArray);
        }

        /// <summary>
        /// Serializes with the Formatter property.
        /// </summary>
        public void WriteObject(object value)
        {
            WriteObject(value, Formatter);
        }

        /// <summary>
        /// Serializes to a MemoryStream first so the byte count is known, writes the count as an
        /// Int32, then appends exactly that many bytes from GetBuffer. This is the layout
        /// ReadObject consumes.
        /// </summary>
        public void WriteObject(object value, IFormatter formatter)
        {
            var memoryStream = new MemoryStream();
            formatter.Serialize(memoryStream, value);

            var byteCount = (Int32)memoryStream.Length;
            WriteInt32(byteCount);
            WriteRawBytes(memoryStream.GetBuffer(), byteCount);
        }

        /// <summary>
        /// Reserves four bytes at Tail.
        /// </summary>
        public void WriteSingle(float value)
        {
            var offset = _PrepareBufferForWrite(4);
            PokeSingle(offset, value);
        }

        /// <summary>
        /// Reserves the header plus four bytes per element.
        /// </summary>
        public void WriteSingleArray(float[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(4, valueArray.Length);
            PokeSingleArray(offset, valueArray);
        }

        /// <summary>
        /// Reserves CalculateStringSize(value.Length). A null value throws NullReferenceException
        /// here, before PokeString could turn it into an empty string.
        /// </summary>
        public void WriteString(string value)
        {
            var offset = _PrepareBufferForWrite(XByteStoreBufferHelpers.CalculateStringSize(value.Length));
            PokeString(offset, value);
        }

        /// <summary>
        /// The slot is sized for the shorter of the string and maxLength, and that size is also the
        /// maximum passed on. For example, "hello" with maxLength 3 reserves CalculateStringSize(3)
        /// and stores "hel" when truncate is true.
        /// </summary>
        public void WriteString(string value, int maxLength, bool truncate)
        {
            var length = Math.Min(value.Length, maxLength);
            var offset = _PrepareBufferForWrite(XByteStoreBufferHelpers.CalculateStringSize(length));
            PokeString(offset, value, length, truncate);
        }

        /// <summary>
        /// Reserves two bytes at Tail.
        /// </summary>
        public void WriteUInt16(ushort value)
        {
            var offset = _PrepareBufferForWrite(2);
            PokeUInt16(offset, value);
        }

        /// <summary>
        /// Reserves the header plus two bytes per element.
        /// </summary>
        public void WriteUInt16Array(ushort[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(2, valueArray.Length);
            PokeUInt16Array(offset, valueArray);
        }

        /// <summary>
        /// Reserves four bytes at Tail.
        /// </summary>
        public void WriteUInt32(uint value)
        {
            var offset = _PrepareBufferForWrite(4);
            PokeUInt32(offset, value);
        }

        /// <summary>
        /// Reserves the header plus four bytes per element.
        /// </summary>
        public void WriteUInt32Array(uint[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(4, valueArray.Length);
            PokeUInt32Array(offset, valueArray);
        }

        /// <summary>
        /// Reserves eight bytes at Tail.
        /// </summary>
        public void WriteUInt64(ulong value)
        {
            var offset = _PrepareBufferForWrite(8);
            PokeUInt64(offset, value);
        }

        /// <summary>
        /// Reserves the header plus eight bytes per element.
        /// </summary>
        public void WriteUInt64Array(ulong[] valueArray)
        {
            var offset = _PrepareBufferForArrayWrite(8, valueArray.Length);
            PokeUInt64Array(offset, valueArray);
        }

        /// <summary>
        /// With resetBuffer the cursors also return to 0. Otherwise the live range stays as it was
        /// and now reads as zero bytes.
        /// </summary>
        public void ZeroBuffer(bool resetBuffer)
        {
            if (resetBuffer)
            {
                ResetBuffer(true);
            }
            else
            {
                _byteStore.ZeroStore();
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Makes room, moves Tail forward by dataSize and returns the old Tail, where the new value
        /// starts. For example, Tail 20 and dataSize 4 return 20 and leave Tail at 24.
        /// </summary>
        private int _PrepareBufferForWrite(int dataSize)
        {
            Expand(dataSize);
            AdjustTail(dataSize);
            return _tail - dataSize;
        }

        /// <summary>
        /// Sizes the reservation from the element size and count through CalculateArraySize.
        /// </summary>
        private int _PrepareBufferForArrayWrite(int elementSize, int arrayLength)
        {
            var arraySize = XByteStoreBufferHelpers.CalculateArraySize(elementSize, arrayLength);
            return _PrepareBufferForWrite(arraySize);
        }

        /// <summary>
        /// Every array header starts with an Int32 element count at the array's offset.
        /// </summary>
        private int _PeekArrayLength(int arrayOffset)
        {
            return PeekInt32(arrayOffset);
        }

        /// <summary>
        /// Writes the element count at the start of the array header.
        /// </summary>
        private void _PokeArrayLength(int arrayOffset, int arrayLength)
        {
            PokeInt32(arrayOffset, arrayLength);
        }

        /// <summary>
        /// String arrays keep their maximum string length right after the standard array header.
        /// </summary>
        private int _PeekStringArrayMaxStringLength(int arrayOffset)
        {
            return PeekInt32(arrayOffset + XByteStoreBufferHelpers.ArrayHeaderSize);
        }

        /// <summary>
        /// Reads an object array's per-slot maximum from the offset that
        /// GetObjectArrayMaxDataLengthOffset gives.
        /// </summary>
        private int _PeekObjectArrayMaxDataLength(int arrayOffset)
        {
            return PeekInt32(XByteStoreBufferHelpers.GetObjectArrayMaxDataLengthOffset(arrayOffset));
        }

        /// <summary>
        /// Stores the string-array maximum right after the standard array header, where the Peek
        /// counterpart reads it.
        /// </summary>
        private void _PokeStringArrayMaxStringLength(int arrayOffset, int maxStringLength)
        {
            PokeInt32(arrayOffset + XByteStoreBufferHelpers.ArrayHeaderSize, maxStringLength);
        }

        /// <summary>
        /// Writes the object array's per-slot maximum right after the standard array header.
        /// </summary>
        private void _PokeObjectArrayMaxDataLength(int arrayOffset, int maxObjectSize)
        {
            PokeInt32(arrayOffset + XByteStoreBufferHelpers.ArrayHeaderSize, maxObjectSize);
        }

        /// <summary>
        /// Accepts offsets from Head up to Tail minus 1. An empty buffer, where Head equals Tail,
        /// accepts none.
        /// </summary>
        private void _ThrowIfOffsetOutOfRange(int offset)
        {
            if (offset < _head || offset >= _tail)
            {
                throw new ArgumentOutOfRangeException("offset",
                                                      string.Format("Value of 'offset' ({0}) < Head ({1}) or >= Tail ({2})",
                                                                    offset, _head, _tail));
            }
        }

        /// <summary>
        /// Checks only the end of the range: the bytes from offset up to Tail must hold dataSize.
        /// For example, Tail 100, offset 96 and dataSize 8 leave 4 bytes and throw.
        /// </summary>
        private void _ThrowIfDataExtendsPastTail(int offset, int dataSize)
        {
            if (_tail - offset < dataSize)
            {
                throw new InvalidOperationException("Data extends beyond Tail");
            }
        }

        /// <summary>
        /// Equal sizes pass; only a strictly larger object throws.
        /// </summary>
        private void _ThrowIfObjectSizeExceedsMax(int maxObjectLength, int objectLength)
        {
            if (objectLength > maxObjectLength)
            {
                throw new InvalidOperationException("Object size exceeds maximum");
            }
        }

        /// <summary>
        /// An over-long array gets through only when truncateArray is true; the caller then decides
        /// how much of it to write.
        /// </summary>
        private void _ThrowIfArrayLengthExceedsMax(int actualArrayLength, int maxArrayLength, bool truncateArray)
        {
            if (actualArrayLength > maxArrayLength && truncateArray == false)
            {
                throw new ArgumentOutOfRangeException("valueArray",
                                                      string.Format(
                                                          "Length of valueArray ({0}) exceeds maxArrayLength of {1}",
                                                          actualArrayLength, maxArrayLength));
            }
        }

        #endregion
    }
}
