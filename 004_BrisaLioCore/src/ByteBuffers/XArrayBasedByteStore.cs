/*
 * Holds a named byte array and reads and writes primitive values at offsets the caller supplies,
 * encoding each value through BitConverter in the machine's byte order. Open must run first,
 * because the array starts null and every other member reaches into it. Wider values are built
 * from narrower ones: a decimal is four consecutive 32-bit words, a DateTime is its 64-bit binary
 * form, and a char is an unsigned 16-bit value. Subclasses decide how the store grows and whether
 * its size is fixed, and they may replace the default locking, which does nothing.
 */
using System;
using System.Collections;
using System.Text;

namespace BrisaLio.Core.ByteBuffers
{
    [Serializable]
    public abstract class XArrayBasedByteStore:IXByteStore
    {
        /// <summary>
        /// Starts null. Open allocates it, ZeroStore replaces it, and subclasses reach it through
        /// InnerByteArray.
        /// </summary>
        private byte [] _byteArray = null;


        /// <summary>
        /// How growth happens is left to each subclass, which can swap in a larger array through
        /// InnerByteArray.
        /// </summary>
        public abstract int Expand(int newLength);

        public abstract bool IsFixedSize { get; }

        /// <summary>
        /// By default no lock is taken, so this returns false and Unlock does nothing; subclasses
        /// may override both.
        /// </summary>
        public virtual bool Lock()
        {
            return false;
        }

        public virtual void Unlock()
        {
            
        }

        protected byte[] InnerByteArray
        {
            get { return _byteArray; }
            set { _byteArray = value; }
        }

        public string Name
        {
            get { return _byteStoreName; }
        }

        private string _byteStoreName = null;

        /// <summary>
        /// Replaces any earlier array with a new zero-filled one of the given length and returns
        /// that length; a negative length makes the allocation throw.
        /// </summary>
        public int Open(int length, string byteStorageName)
        {
            _byteStoreName = byteStorageName;

            _byteArray = new byte[length];
            return _byteArray.Length;
        }

        public byte PeekByte(int offset)
        {
            return _byteArray[offset];
        }

        /// <summary>
        /// Copies from offset to the end of the store: with Length 10 and offset 4, the result
        /// holds 6 bytes.
        /// </summary>
        public byte[] PeekBytes(int offset)
        {
            byte [] byteArray = new byte[this.Length-offset];
            Array.Copy(_byteArray, offset, byteArray, 0, byteArray.Length);
            return byteArray;
        }

        public byte[] PeekBytes(int offset, int count)
        {
            byte[] byteArray = new byte[count];
            Array.Copy(_byteArray, offset, byteArray, 0, count);
            return byteArray;
        }

        /// <summary>
        /// Any nonzero byte reads as true; PokeBoolean writes only 1 or 0.
        /// </summary>
        public bool PeekBoolean(int offset)
        {
            if (_byteArray[offset] != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// BitConverter reads in the machine's byte order, so stored bytes round-trip only between
        /// machines with the same order, and offset plus the value's size must stay within Length.
        /// </summary>
        public short PeekInt16(int offset)
        {
            return BitConverter.ToInt16(_byteArray, offset);
        }

        public int PeekInt32(int offset)
        {
            return BitConverter.ToInt32(_byteArray, offset);
        }

        public long PeekInt64(int offset)
        {
            return BitConverter.ToInt64(_byteArray, offset);
        }

        public ushort PeekUInt16(int offset)
        {
            return BitConverter.ToUInt16(_byteArray, offset);
        }

        public uint PeekUInt32(int offset)
        {
            return BitConverter.ToUInt32(_byteArray, offset);
        }

        public ulong PeekUInt64(int offset)
        {
            return BitConverter.ToUInt64(_byteArray, offset);
        }

        /// <summary>
        /// Reads 16 bytes as four 32-bit words at offset, offset+4, offset+8 and offset+12, in the
        /// order decimal.GetBits gives them (three integer words, then scale and sign), which
        /// mirrors PokeDecimal.
        /// </summary>
        public decimal PeekDecimal(int offset)
        {
            int byteLength = 4;
            int[] decimalParts = new int[4];
            for (int i = 0; i < 4; i++)
            {
                decimalParts[i] = this.PeekInt32(offset + (i*byteLength));
            }
            return new Decimal(decimalParts);
        }

        public float PeekSingle(int offset)
        {
            return BitConverter.ToSingle(_byteArray, offset);
        }

        public double PeekDouble(int offset)
        {
            return BitConverter.ToDouble(_byteArray, offset);
        }

        /// <summary>
        /// Reads the 64-bit form produced by DateTime.ToBinary, which keeps the Kind together with
        /// the ticks.
        /// </summary>
        public DateTime PeekDateTime(int offset)
        {
            return DateTime.FromBinary(this.PeekInt64(offset));
        }

        public char PeekChar(int offset)
        {
            return Convert.ToChar(this.PeekUInt16(offset));
        }

        public void PokeByte(int offset, byte value)
        {
            _byteArray[offset] = value;
        }

        /// <summary>
        /// Every multi-byte Poke method goes through here, so a range outside the array raises the
        /// Array.Copy exception instead of growing the store.
        /// </summary>
        public void PokeBytes(byte [] sourceArray, int sourceOffset, int destinationOffset, int count)
        {
            Array.Copy(sourceArray,sourceOffset,_byteArray,destinationOffset,count);
        }


        public void PokeBoolean(int offset, bool value)
        {
            _byteArray[offset] = Convert.ToByte(value);
        }

        public void PokeInt16(int offset, short value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(short));
        }

        public void PokeInt32(int offset, int value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(int));
        }

        public void PokeInt64(int offset, long value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(long));
        }

        public void PokeUInt16(int offset, ushort value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(ushort));
        }

        public void PokeUInt32(int offset, uint value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(uint));
        }

        public void PokeUInt64(int offset, ulong value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(ulong));
        }

        /// <summary>
        /// Writes 16 bytes; for example, offset 8 fills bytes 8 through 23.
        /// </summary>
        public void PokeDecimal(int offset, decimal value)
        {
            int byteLength = 4;
            int [] decimalParts = decimal.GetBits(value);
            for (int i = 0; i < 4; i++)
            {
                this.PokeInt32(offset + (byteLength*i), decimalParts[i]);
            }
        }

        public void PokeSingle(int offset, float value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(float));
        }


        public void PokeDouble(int offset, double value)
        {
            this.PokeBytes(BitConverter.GetBytes(value), 0, offset, sizeof(double));
        }

        public void PokeDateTime(int offset, DateTime value)
        {
            this.PokeInt64(offset, value.ToBinary());
        }


        /// <summary>
        /// Stored as two bytes holding the char's UTF-16 code unit.
        /// </summary>
        public void PokeChar(int offset, char value)
        {
            this.PokeUInt16(offset, value);
        }

        /// <summary>
        /// Swaps in a new zero-filled array of the same length instead of clearing the old one, so
        /// a reference taken earlier through InnerByteArray still sees the old bytes.
        /// </summary>
        public void ZeroStore()
        {
            _byteArray = new byte[_byteArray.Length];
        }

        public int Length
        {
            get { return _byteArray.Length; }
        }

        /// <summary>
        /// Enumerates the current array's bytes boxed as objects.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _byteArray.GetEnumerator();
        }

        public void Dispose()
        {
            
        }
    }
}
