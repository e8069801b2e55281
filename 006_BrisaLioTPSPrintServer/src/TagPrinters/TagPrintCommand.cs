/*
 * Pairs a memory stream's contents with a print count and a header or tag kind, created only
 * through the two factory methods.
 */
namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    using System.IO;

    internal class TagPrintCommand
    {
        private CommandType type;
        private MemoryStream memoryStream;
        private int quantity = 1;

        /// <summary>
        /// A header's quantity is always fixed at 1.
        /// </summary>
        public static TagPrintCommand Header(MemoryStream memoryStream)
        {
            return new TagPrintCommand
                       {
                           quantity = 1,
                           memoryStream = memoryStream,
                           type = CommandType.Header
                       };
        }

        /// <summary>
        /// The quantity is stored as given, with no check for zero or negative values.
        /// </summary>
        public static TagPrintCommand Tag(MemoryStream memoryStream, int quantity)
        {
            return new TagPrintCommand
                       {
                           quantity = quantity,
                           memoryStream = memoryStream,
                           type = CommandType.Tag
                       };
        }

        /// <summary>
        /// ToArray gives a new array of the whole stream on every read, whatever the stream's
        /// position.
        /// </summary>
        public byte[] Bytes => this.memoryStream.ToArray();

        public int Quantity => this.quantity;
    }
}
