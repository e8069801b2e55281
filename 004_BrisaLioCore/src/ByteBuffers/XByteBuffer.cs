/*
 * A byte buffer on an expandable byte store; each constructor passes its arguments straight to the
 * generic base, and the parameterless one starts at 256 bytes.
 */
using System;
using BrisaLio.Core.ByteBuffers;


namespace BrisaLio.Core.ByteBuffers
{
    [Serializable]
    public partial class XByteBuffer:XByteStoreBuffer<XExpandableByteStore>
    {
        public XByteBuffer() : base(256){}
        public XByteBuffer(int length):base(length){}
        public XByteBuffer(byte[] byteArray) : base(byteArray){}
        public XByteBuffer(byte[] byteArray, string bufferName) : base(byteArray, bufferName){}
        public XByteBuffer(byte[] byteArray, int count, string bufferName) :base(byteArray,count,bufferName) {}
        public XByteBuffer(byte[] sourceArray, int sourceIndex, int count, string bufferName) : base(sourceArray, sourceIndex, count, bufferName){}
        public XByteBuffer(int length, string bufferName):base(length,bufferName){} 

        /// <summary>
        /// Builds from the array that the other buffer's ToByteArray returns, using the byte-array
        /// constructor.
        /// </summary>
        public XByteBuffer(XByteBuffer byteBuffer) : this(byteBuffer.ToByteArray()){}
    }
}
