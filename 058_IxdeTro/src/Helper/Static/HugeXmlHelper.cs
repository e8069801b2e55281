/*
 * Moves the contents of large XML text nodes out of a document into a side stream and puts them
 * back. PrepareHugeFile copies the XML node by node into a truncated stream; it writes each long
 * text node's UTF-8 bytes to the text-node stream and leaves a "^start:count" marker in its place,
 * while short text stays inline. RestoreHugeFile walks the truncated XML and replaces each marker
 * with the bytes read at that offset. ExtractNodeString and RestoreNode apply the same lookup to a
 * single value or element. The same text-node stream must be passed to both sides, because markers
 * hold absolute positions in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;

namespace IxdeTro.Helper.Static
{
    internal static class HugeXmlHelper
    {
        /// <summary>
        /// The content stream must be seekable, since it is rewound first. The XML declaration is
        /// read past and omitted from the output.
        /// </summary>
        public static void PrepareHugeFile(Stream content, Stream truncatedStream, Stream textNodesStream, ICryptoLoggerAdapter logger, CancellationToken cancellationToken = default)
        {
            content.Position = 0;
            using (XmlReader reader = XmlReader.Create(new StreamReader(content, true)))
            {
                if (!reader.Read())
                {
                    throw new ArgumentException("Пустой документ хml", nameof(content));
                }

                XmlWriterSettings writerSettings = new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false),
                    NewLineHandling = NewLineHandling.None,
                    OmitXmlDeclaration = true,
                };

                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    reader.Read();
                }

                using (XmlWriter writer = XmlWriter.Create(truncatedStream, writerSettings))
                {
                    while (!reader.EOF)
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                // IsEmptyElement is captured before moving to the attributes,
                                // because on an attribute node it reads false. Empty elements are
                                // closed at once; end tags of other elements are copied later by
                                // the default branch.
                                var isEmptyElement = reader.IsEmptyElement;
                                while (reader.MoveToNextAttribute())
                                {
                                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                                if (isEmptyElement)
                                {
                                    writer.WriteEndElement();
                                }
                                reader.Read();
                                break;
                            case XmlNodeType.Text:

                                char[] textNodeBuf = new char[0x8000];
                                int readedChars = 0;
                                int readedBytes = 0;
                                // The marker records the absolute position where this node's bytes
                                // begin and, after the loop, how many UTF-8 bytes were written.
                                // For example, a 10-character ASCII text written at position 200
                                // becomes "^200:10".
                                long startTextNodeValueIndex = textNodesStream.Position;
                                while ((readedChars = reader.ReadValueChunk(textNodeBuf, 0, textNodeBuf.Length)) != 0)
                                {
                                    cancellationToken.Check(logger);

                                    // Text whose first chunk has fewer than 4 chars is written
                                    // inline. RestoreHugeFile treats values under 4 chars as
                                    // literal, and no marker is shorter than "^0:4".
                                    if (readedBytes == 0 && readedChars < 4)
                                        break;

                                    // readedBytes counts encoded bytes, not chars, so the marker's
                                    // count matches what is actually written to the stream.
                                    byte[] textNodeTextBytes = Encoding.UTF8.GetBytes(textNodeBuf, 0, readedChars);
                                    textNodesStream.Write(textNodeTextBytes, 0, textNodeTextBytes.Length);
                                    readedBytes += textNodeTextBytes.Length;

                                }

                                if (readedBytes == 0 && readedChars < 4)
                                    writer.WriteChars(textNodeBuf, 0, readedChars);
                                else
                                    //Нотация ^00000000000000000000:00000000 ^start:count
                                    writer.WriteString($"^{startTextNodeValueIndex}:{readedBytes}");

                                reader.Read();
                                break;
                            default:
                                // WriteNode copies the current node, such as an end tag, comment
                                // or whitespace, and advances the reader, so this branch needs no
                                // Read call.
                                writer.WriteNode(reader, false);
                                break;
                        }
                    }
                }
            }

            // Rewound after the writer is disposed, so its output is flushed before callers read.
            truncatedStream.Position = 0;
            textNodesStream.Position = 0;
        }

        /// <summary>
        /// Does the inverse of PrepareHugeFile. The declaration is written only when saveXmlDecl is
        /// true and the truncated input starts with one. With removeCR, CR LF pairs and lone CRs in
        /// restored text become LF.
        /// </summary>
        public static void RestoreHugeFile(Stream truncatedStream, Stream textNodesStream, Stream restoredStream, ICryptoLoggerAdapter logger, bool saveXmlDecl, CancellationToken cancellationToken = default, bool removeCR = false)
        {
            truncatedStream.Position = 0;
            textNodesStream.Position = 0;
            using (StreamReader sr = new StreamReader(truncatedStream, true))
            using (XmlReader reader = XmlReader.Create(sr))
            {
                if (!reader.Read())
                {
                    throw new ArgumentException("Пустой документ хml", nameof(truncatedStream));
                }

                XmlWriterSettings writerSettings = new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false),
                    NewLineHandling = NewLineHandling.None,
                    OmitXmlDeclaration = !saveXmlDecl || reader.NodeType != XmlNodeType.XmlDeclaration,
                };

                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    reader.Read();
                }

                using (XmlWriter writer = XmlWriter.Create(restoredStream, writerSettings))
                {
                    while (!reader.EOF)
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                var isEmptyElement = reader.IsEmptyElement;
                                while (reader.MoveToNextAttribute())
                                {
                                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                                if (isEmptyElement)
                                {
                                    writer.WriteEndElement();
                                }
                                reader.Read();
                                break;
                            case XmlNodeType.Text:

                                // Values shorter than 4 chars or not starting with '^' are literal
                                // text and are copied as is. Anything else must parse as exactly
                                // two numbers, start and count, or the method throws.
                                if (reader.Value.Length < 4 || reader.Value[0] != '^')
                                    writer.WriteNode(reader, false);
                                else
                                {
                                    var nodeAttribs = reader.Value.Substring(1).Split(':').Select(subVal => Convert.ToInt64(subVal)).ToArray();
                                    if (nodeAttribs.Length != 2)
                                        throw new ArgumentException("Invalid text node value");

                                    byte[] textNodeBuf = new byte[0x8000];
                                    int readedBytes = 0;
                                    int needReadBytes = (int)nodeAttribs[1];
                                    textNodesStream.Position = nodeAttribs[0];
                                    // One decoder and one prevCR flag span all chunks, so a UTF-8
                                    // sequence or a CR LF pair split across a 32 KB read boundary
                                    // is still handled as one unit.
                                    var decoder = Encoding.UTF8.GetDecoder();
                                    bool prevCR = false;

                                    // Each pass reads at most the remaining count, so bytes of the
                                    // next node are never consumed. For "^200:40000" it reads
                                    // 32768 bytes and then 7232.
                                    while ((needReadBytes > 0) && (readedBytes = textNodesStream.Read(textNodeBuf, 0, Math.Min(textNodeBuf.Length, needReadBytes))) != 0)
                                    {
                                        cancellationToken.Check(logger);

                                        needReadBytes -= readedBytes;
                                        var textNodeText = new char[decoder.GetCharCount(textNodeBuf, 0, readedBytes)];
                                        decoder.GetChars(textNodeBuf, 0, readedBytes, textNodeText, 0);
                                        
                                        if (removeCR)
                                        {
                                            var textNodeTextL = new System.Collections.Generic.List<char>(textNodeText.Length);
                                           
                                            // A CR LF pair becomes one LF; a lone
                                            // CR becomes LF. For example "a\r\nb\rc" becomes
                                            // "a\nb\nc".
                                            for (int pos = 0; pos < textNodeText.Length; ++pos)
                                            {
                                                if (textNodeText[pos] == '\r')
                                                    textNodeTextL.Add('\n');
                                                else if (!(prevCR && textNodeText[pos] == '\n'))
                                                    textNodeTextL.Add(textNodeText[pos]);
                                                prevCR = textNodeText[pos] == '\r';
                                            }

                                            textNodeText = textNodeTextL.ToArray();
                                        }
                                        writer.WriteChars(textNodeText, 0, textNodeText.Length);
                                    }
                                    
                                    // A text-node stream that ends early leaves needReadBytes
                                    // above 0 and fails the restore.
                                    if (needReadBytes != 0)
                                    {
                                        throw new ArgumentException("Error while reading node value");
                                    }
                                    // WriteChars does not advance the reader, unlike the WriteNode
                                    // call in the literal branch, so an explicit Read is needed
                                    // here.
                                    reader.Read();
                                }
                                break;
                            default:
                                writer.WriteNode(reader, false);
                                break;
                        }
                    }
                }
            }

            // Only restoredStream is rewound; the two input streams are left where reading ended.
            restoredStream.Position = 0;
        }

        /// <summary>
        /// Resolves one value the same way as RestoreHugeFile, but in a single read and without CR
        /// handling. Literal values come back unchanged, and a marker is decoded from count bytes
        /// starting at start.
        /// </summary>
        public static string ExtractNodeString(string value, Stream textNodesStream)
        {
            if (value.Length < 4 || value[0] != '^')
                return value;
            else
            {
                var nodeAttribs = value.Substring(1).Split(':').Select(subVal => Convert.ToInt64(subVal)).ToArray();
                if (nodeAttribs.Length != 2)
                    throw new ArgumentException("Invalid text node value");

                textNodesStream.Position = nodeAttribs[0];
                var textNodeBuf = new byte[nodeAttribs[1]];

                if (textNodesStream.Read(textNodeBuf, 0, textNodeBuf.Length) < nodeAttribs[1])
                    throw new ArgumentException("Error while reading node value");

                return Encoding.UTF8.GetString(textNodeBuf);
            }


        }

        /// <summary>
        /// Serializes the element without formatting and restores it, with no XML declaration, into
        /// a new MemoryStream that the caller owns. The stream is returned rewound to position 0.
        /// </summary>
        public static Stream RestoreNode(XElement nodeSignedInfo, Stream textNodesStream, ICryptoLoggerAdapter logger, CancellationToken cancellationToken = default)
        {
            MemoryStream restoredStream = new MemoryStream();
            using (MemoryStream nodeSignedInfoStram = new MemoryStream())
            {
                nodeSignedInfo.Save(nodeSignedInfoStram, SaveOptions.DisableFormatting);
                RestoreHugeFile(nodeSignedInfoStram, textNodesStream, restoredStream, logger, false, cancellationToken);
            }

            return restoredStream;
        }
    }
}
