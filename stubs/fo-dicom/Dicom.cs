// Stand-in for the fo-dicom package (namespace FellowOakDicom), which NuGet does not serve here.
// It reads a DICOM Part 10 file (preamble, "DICM", file meta group, then the data set in explicit or
// implicit VR little endian or explicit VR big endian) into elements and sequences, and answers
// the reads QuataVik's extractors make: tags, VRs, value counts, string values and raw bytes.
using System.Collections;
using System.Text;
using FellowOakDicom.IO.Buffer;

namespace FellowOakDicom.IO.Buffer
{
    public interface IByteBuffer
    {
        byte[] Data { get; }
        long Size { get; }
    }

    public sealed class MemoryByteBuffer : IByteBuffer
    {
        public MemoryByteBuffer(byte[] data) => Data = data;
        public byte[] Data { get; }
        public long Size => Data.LongLength;
    }
}

namespace FellowOakDicom
{
    public sealed class DicomVR : IEquatable<DicomVR>
    {
        private static readonly Dictionary<string, DicomVR> ByCode = new(StringComparer.Ordinal);

        private DicomVR(string code, bool longLength, bool isString)
        {
            Code = code;
            HasLongLength = longLength;
            IsString = isString;
            ByCode[code] = this;
        }

        public string Code { get; }
        internal bool HasLongLength { get; }
        internal bool IsString { get; }

        public static readonly DicomVR AE = new("AE", false, true);
        public static readonly DicomVR AS = new("AS", false, true);
        public static readonly DicomVR AT = new("AT", false, false);
        public static readonly DicomVR CS = new("CS", false, true);
        public static readonly DicomVR DA = new("DA", false, true);
        public static readonly DicomVR DS = new("DS", false, true);
        public static readonly DicomVR DT = new("DT", false, true);
        public static readonly DicomVR FD = new("FD", false, false);
        public static readonly DicomVR FL = new("FL", false, false);
        public static readonly DicomVR IS = new("IS", false, true);
        public static readonly DicomVR LO = new("LO", false, true);
        public static readonly DicomVR LT = new("LT", false, true);
        public static readonly DicomVR OB = new("OB", true, false);
        public static readonly DicomVR OD = new("OD", true, false);
        public static readonly DicomVR OF = new("OF", true, false);
        public static readonly DicomVR OL = new("OL", true, false);
        public static readonly DicomVR OV = new("OV", true, false);
        public static readonly DicomVR OW = new("OW", true, false);
        public static readonly DicomVR PN = new("PN", false, true);
        public static readonly DicomVR SH = new("SH", false, true);
        public static readonly DicomVR SL = new("SL", false, false);
        public static readonly DicomVR SQ = new("SQ", true, false);
        public static readonly DicomVR SS = new("SS", false, false);
        public static readonly DicomVR ST = new("ST", false, true);
        public static readonly DicomVR SV = new("SV", true, false);
        public static readonly DicomVR TM = new("TM", false, true);
        public static readonly DicomVR UC = new("UC", true, true);
        public static readonly DicomVR UI = new("UI", false, true);
        public static readonly DicomVR UL = new("UL", false, false);
        public static readonly DicomVR UN = new("UN", true, false);
        public static readonly DicomVR UR = new("UR", true, true);
        public static readonly DicomVR US = new("US", false, false);
        public static readonly DicomVR UT = new("UT", true, true);
        public static readonly DicomVR UV = new("UV", true, false);

        internal static DicomVR? Parse(string code) => ByCode.TryGetValue(code, out var vr) ? vr : null;

        public bool Equals(DicomVR? other) => other is not null && other.Code == Code;
        public override bool Equals(object? obj) => obj is DicomVR other && Equals(other);
        public override int GetHashCode() => Code.GetHashCode();
        public override string ToString() => Code;
    }

    public sealed class DicomDictionaryEntry
    {
        internal DicomDictionaryEntry(string keyword, DicomVR vr)
        {
            Keyword = keyword;
            ValueRepresentation = vr;
        }

        public string Keyword { get; }
        internal DicomVR ValueRepresentation { get; }
    }

    public sealed class DicomTag : IEquatable<DicomTag>
    {
        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        public ushort Group { get; }
        public ushort Element { get; }

        public DicomDictionaryEntry? DictionaryEntry => DicomDictionary.Find(this);

        public static readonly DicomTag SpecificCharacterSet = new(0x0008, 0x0005);
        public static readonly DicomTag StudyDate = new(0x0008, 0x0020);
        public static readonly DicomTag AcquisitionDateTime = new(0x0008, 0x002A);
        public static readonly DicomTag PatientName = new(0x0010, 0x0010);
        public static readonly DicomTag PatientID = new(0x0010, 0x0020);
        public static readonly DicomTag FloatPixelData = new(0x7FE0, 0x0008);
        public static readonly DicomTag DoubleFloatPixelData = new(0x7FE0, 0x0009);
        public static readonly DicomTag PixelData = new(0x7FE0, 0x0010);

        public bool Equals(DicomTag? other) => other is not null && other.Group == Group && other.Element == Element;
        public override bool Equals(object? obj) => obj is DicomTag other && Equals(other);
        public override int GetHashCode() => (Group << 16) | Element;
        public override string ToString() => $"({Group:X4},{Element:X4})";
    }

    /// <summary>Keywords and VRs of the tags a file commonly holds; others read as unnamed.</summary>
    public static class DicomDictionary
    {
        private static readonly Dictionary<uint, DicomDictionaryEntry> Entries = new()
        {
            [0x00020000] = new("FileMetaInformationGroupLength", DicomVR.UL),
            [0x00020001] = new("FileMetaInformationVersion", DicomVR.OB),
            [0x00020002] = new("MediaStorageSOPClassUID", DicomVR.UI),
            [0x00020003] = new("MediaStorageSOPInstanceUID", DicomVR.UI),
            [0x00020010] = new("TransferSyntaxUID", DicomVR.UI),
            [0x00020012] = new("ImplementationClassUID", DicomVR.UI),
            [0x00020013] = new("ImplementationVersionName", DicomVR.SH),
            [0x00080005] = new("SpecificCharacterSet", DicomVR.CS),
            [0x00080008] = new("ImageType", DicomVR.CS),
            [0x00080012] = new("InstanceCreationDate", DicomVR.DA),
            [0x00080013] = new("InstanceCreationTime", DicomVR.TM),
            [0x00080016] = new("SOPClassUID", DicomVR.UI),
            [0x00080018] = new("SOPInstanceUID", DicomVR.UI),
            [0x00080020] = new("StudyDate", DicomVR.DA),
            [0x00080021] = new("SeriesDate", DicomVR.DA),
            [0x00080022] = new("AcquisitionDate", DicomVR.DA),
            [0x00080023] = new("ContentDate", DicomVR.DA),
            [0x0008002A] = new("AcquisitionDateTime", DicomVR.DT),
            [0x00080030] = new("StudyTime", DicomVR.TM),
            [0x00080050] = new("AccessionNumber", DicomVR.SH),
            [0x00080060] = new("Modality", DicomVR.CS),
            [0x00080070] = new("Manufacturer", DicomVR.LO),
            [0x00080080] = new("InstitutionName", DicomVR.LO),
            [0x00080090] = new("ReferringPhysicianName", DicomVR.PN),
            [0x00081030] = new("StudyDescription", DicomVR.LO),
            [0x0008103E] = new("SeriesDescription", DicomVR.LO),
            [0x00081090] = new("ManufacturerModelName", DicomVR.LO),
            [0x00100010] = new("PatientName", DicomVR.PN),
            [0x00100020] = new("PatientID", DicomVR.LO),
            [0x00100030] = new("PatientBirthDate", DicomVR.DA),
            [0x00100040] = new("PatientSex", DicomVR.CS),
            [0x00101000] = new("OtherPatientIDs", DicomVR.LO),
            [0x00104000] = new("PatientComments", DicomVR.LT),
            [0x00181000] = new("DeviceSerialNumber", DicomVR.LO),
            [0x00181020] = new("SoftwareVersions", DicomVR.LO),
            [0x0020000D] = new("StudyInstanceUID", DicomVR.UI),
            [0x0020000E] = new("SeriesInstanceUID", DicomVR.UI),
            [0x00200010] = new("StudyID", DicomVR.SH),
            [0x00200011] = new("SeriesNumber", DicomVR.IS),
            [0x00200013] = new("InstanceNumber", DicomVR.IS),
            [0x00280002] = new("SamplesPerPixel", DicomVR.US),
            [0x00280004] = new("PhotometricInterpretation", DicomVR.CS),
            [0x00280010] = new("Rows", DicomVR.US),
            [0x00280011] = new("Columns", DicomVR.US),
            [0x00280100] = new("BitsAllocated", DicomVR.US),
            [0x00280101] = new("BitsStored", DicomVR.US),
            [0x00280102] = new("HighBit", DicomVR.US),
            [0x00280103] = new("PixelRepresentation", DicomVR.US),
            [0x7FE00008] = new("FloatPixelData", DicomVR.OF),
            [0x7FE00009] = new("DoubleFloatPixelData", DicomVR.OD),
            [0x7FE00010] = new("PixelData", DicomVR.OW),
        };

        internal static DicomDictionaryEntry? Find(DicomTag tag)
            => Entries.TryGetValue(((uint)tag.Group << 16) | tag.Element, out var entry) ? entry : null;
    }

    public abstract class DicomItem
    {
        protected DicomItem(DicomTag tag, DicomVR vr)
        {
            Tag = tag;
            ValueRepresentation = vr;
        }

        public DicomTag Tag { get; }
        public DicomVR ValueRepresentation { get; }
    }

    public class DicomElement : DicomItem
    {
        private readonly Encoding _encoding;
        private readonly bool _littleEndian;

        internal DicomElement(DicomTag tag, DicomVR vr, IByteBuffer buffer, Encoding encoding, bool littleEndian)
            : base(tag, vr)
        {
            Buffer = buffer;
            _encoding = encoding;
            _littleEndian = littleEndian;
        }

        public IByteBuffer Buffer { get; }

        /// <summary>Number of values: backslash-separated for text, by size for binary numbers.</summary>
        public int Count
        {
            get
            {
                if (ValueRepresentation.IsString)
                {
                    var text = Text();
                    return text.Length == 0 ? 0 : (ValueRepresentation == DicomVR.LT || ValueRepresentation == DicomVR.ST || ValueRepresentation == DicomVR.UT || ValueRepresentation == DicomVR.UR ? 1 : text.Split('\\').Length);
                }

                var size = UnitSize();
                return size == 0 ? 1 : (int)(Buffer.Size / size);
            }
        }

        public T Get<T>()
        {
            object value;
            if (typeof(T) == typeof(string[]))
            {
                value = Values();
            }
            else if (typeof(T) == typeof(string))
            {
                value = string.Join('\\', Values());
            }
            else if (typeof(T) == typeof(byte[]))
            {
                value = Buffer.Data;
            }
            else
            {
                throw new InvalidCastException($"Reading {ValueRepresentation.Code} as {typeof(T).Name} is not supported.");
            }

            return (T)value;
        }

        internal string[] Values()
        {
            if (ValueRepresentation.IsString)
            {
                var text = Text();
                if (text.Length == 0)
                {
                    return [];
                }

                return Count == 1 ? [text] : text.Split('\\');
            }

            var size = UnitSize();
            var data = Buffer.Data;
            var values = new List<string>();
            for (var offset = 0; size > 0 && offset + size <= data.Length; offset += size)
            {
                var span = data.AsSpan(offset, size);
                values.Add(ValueRepresentation.Code switch
                {
                    "US" => Read16(span).ToString(),
                    "SS" => ((short)Read16(span)).ToString(),
                    "UL" => Read32(span).ToString(),
                    "SL" => ((int)Read32(span)).ToString(),
                    "FL" => BitConverter.Int32BitsToSingle((int)Read32(span)).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    "FD" => BitConverter.Int64BitsToDouble((long)Read64(span)).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    "AT" => $"({Read16(span):X4},{Read16(span[2..]):X4})",
                    _ => Convert.ToHexString(span),
                });
            }

            return values.ToArray();
        }

        private string Text()
        {
            var text = _encoding.GetString(Buffer.Data);
            return ValueRepresentation == DicomVR.UI ? text.TrimEnd('\0', ' ') : text.TrimEnd('\0', ' ').TrimStart(' ');
        }

        private int UnitSize() => ValueRepresentation.Code switch
        {
            "US" or "SS" => 2,
            "UL" or "SL" or "FL" or "AT" => 4,
            "FD" => 8,
            _ => 0,
        };

        private ushort Read16(ReadOnlySpan<byte> span) => _littleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(span)
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(span);

        private uint Read32(ReadOnlySpan<byte> span) => _littleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(span)
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(span);

        private ulong Read64(ReadOnlySpan<byte> span) => _littleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt64LittleEndian(span)
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt64BigEndian(span);
    }

    public sealed class DicomSequence : DicomItem
    {
        internal DicomSequence(DicomTag tag, List<DicomDataset> items)
            : base(tag, DicomVR.SQ)
        {
            Items = items;
        }

        public IList<DicomDataset> Items { get; }
    }

    public class DicomDataset : IEnumerable<DicomItem>
    {
        private readonly List<DicomItem> _items = new();

        internal void Add(DicomItem item) => _items.Add(item);

        public IEnumerator<DicomItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Contains(DicomTag tag) => Find(tag) is not null;

        public bool TryGetString(DicomTag tag, out string value)
        {
            value = null!;
            if (Find(tag) is not DicomElement element)
            {
                return false;
            }

            value = element.Get<string>();
            return true;
        }

        public T GetSingleValueOrDefault<T>(DicomTag tag, T defaultValue)
        {
            if (Find(tag) is not DicomElement element)
            {
                return defaultValue;
            }

            var values = element.Values();
            if (values.Length != 1)
            {
                return defaultValue;
            }

            return typeof(T) == typeof(string) ? (T)(object)values[0] : defaultValue;
        }

        public T[] GetValues<T>(DicomTag tag)
        {
            if (Find(tag) is not DicomElement element)
            {
                throw new DicomDataException($"Tag {tag} not found in data set.");
            }

            if (typeof(T) != typeof(string))
            {
                throw new InvalidCastException($"Reading {typeof(T).Name} values is not supported.");
            }

            return (T[])(object)element.Values();
        }

        private DicomItem? Find(DicomTag tag) => _items.FirstOrDefault(item => item.Tag.Equals(tag));
    }

    public class DicomDataException : Exception
    {
        public DicomDataException(string message) : base(message) { }
    }

    public class DicomFileException : DicomDataException
    {
        public DicomFileException(string message) : base(message) { }
    }

    public sealed class DicomFile
    {
        private DicomFile(DicomDataset fileMetaInfo, DicomDataset dataset)
        {
            FileMetaInfo = fileMetaInfo;
            Dataset = dataset;
        }

        public DicomDataset FileMetaInfo { get; }
        public DicomDataset Dataset { get; }

        /// <summary>True when the file has the 128-byte preamble followed by "DICM".</summary>
        public static bool HasValidHeader(string fileName)
        {
            try
            {
                using var stream = File.OpenRead(fileName);
                var header = new byte[132];
                return stream.Read(header, 0, header.Length) == header.Length
                    && header.AsSpan(128, 4).SequenceEqual("DICM"u8);
            }
            catch
            {
                return false;
            }
        }

        public static DicomFile Open(string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            if (data.Length < 132 || !data.AsSpan(128, 4).SequenceEqual("DICM"u8))
            {
                throw new DicomFileException($"'{fileName}' is not a DICOM Part 10 file.");
            }

            var meta = new DicomReader(data, 132, explicitVr: true, littleEndian: true, Encoding.ASCII);
            var fileMeta = meta.ReadDataset(stopAtGroupChange: true);
            fileMeta.TryGetString(new DicomTag(0x0002, 0x0010), out var syntax);
            syntax = syntax?.TrimEnd('\0', ' ');
            var explicitVr = syntax != "1.2.840.10008.1.2";
            var littleEndian = syntax != "1.2.840.10008.1.2.2";
            var body = new DicomReader(data, meta.Position, explicitVr, littleEndian, Encoding.ASCII);
            return new DicomFile(fileMeta, body.ReadDataset(stopAtGroupChange: false));
        }
    }

    /// <summary>Reads data elements from a byte array.</summary>
    internal sealed class DicomReader
    {
        private const uint UndefinedLength = 0xFFFFFFFF;
        private readonly byte[] _data;
        private readonly bool _explicitVr;
        private readonly bool _littleEndian;
        private Encoding _encoding;

        public DicomReader(byte[] data, int position, bool explicitVr, bool littleEndian, Encoding encoding)
        {
            _data = data;
            Position = position;
            _explicitVr = explicitVr;
            _littleEndian = littleEndian;
            _encoding = encoding;
        }

        public int Position { get; private set; }

        public DicomDataset ReadDataset(bool stopAtGroupChange, int end = int.MaxValue)
        {
            var dataset = new DicomDataset();
            end = Math.Min(end, _data.Length);
            while (Position + 8 <= end)
            {
                var group = Read16(Position, stopAtGroupChange || _littleEndian);
                if (stopAtGroupChange && group != 0x0002)
                {
                    break;
                }

                var element = Read16(Position + 2, stopAtGroupChange || _littleEndian);
                if (group == 0xFFFE)
                {
                    // Item delimiter or sequence delimiter: the caller handles it.
                    break;
                }

                Position += 4;
                var tag = new DicomTag(group, element);
                DicomVR vr;
                uint length;
                var littleEndian = stopAtGroupChange || _littleEndian;
                if (_explicitVr || stopAtGroupChange)
                {
                    var code = Encoding.ASCII.GetString(_data, Position, 2);
                    vr = DicomVR.Parse(code) ?? DicomVR.UN;
                    Position += 2;
                    if (vr.HasLongLength)
                    {
                        Position += 2;
                        length = Read32(Position, littleEndian);
                        Position += 4;
                    }
                    else
                    {
                        length = Read16(Position, littleEndian);
                        Position += 2;
                    }
                }
                else
                {
                    vr = tag.DictionaryEntry?.ValueRepresentation ?? DicomVR.UN;
                    length = Read32(Position, littleEndian);
                    Position += 4;
                }

                if (vr == DicomVR.SQ || (vr == DicomVR.UN && length == UndefinedLength))
                {
                    dataset.Add(new DicomSequence(tag, ReadItems(length)));
                    continue;
                }

                if (length == UndefinedLength)
                {
                    // Encapsulated pixel data: skip fragments up to the sequence delimiter.
                    var start = Position;
                    SkipFragments();
                    dataset.Add(new DicomElement(tag, vr, new MemoryByteBuffer(_data[start..Position]), _encoding, littleEndian));
                    continue;
                }

                if (Position + length > _data.Length)
                {
                    throw new DicomDataException($"Element {tag} runs past the end of the file.");
                }

                var value = _data.AsSpan(Position, (int)length).ToArray();
                Position += (int)length;
                if (tag.Equals(DicomTag.SpecificCharacterSet))
                {
                    _encoding = EncodingFor(Encoding.ASCII.GetString(value));
                }

                dataset.Add(new DicomElement(tag, vr, new MemoryByteBuffer(value), _encoding, littleEndian));
            }

            return dataset;
        }

        private List<DicomDataset> ReadItems(uint length)
        {
            var items = new List<DicomDataset>();
            var end = length == UndefinedLength ? _data.Length : Position + (int)length;
            while (Position + 8 <= end)
            {
                var group = Read16(Position, _littleEndian);
                var element = Read16(Position + 2, _littleEndian);
                var itemLength = Read32(Position + 4, _littleEndian);
                Position += 8;
                if (group == 0xFFFE && element == 0xE0DD)
                {
                    break;
                }

                if (group != 0xFFFE || element != 0xE000)
                {
                    throw new DicomDataException("Malformed sequence item.");
                }

                var itemEnd = itemLength == UndefinedLength ? _data.Length : Position + (int)itemLength;
                items.Add(ReadDataset(false, itemEnd));
                if (itemLength == UndefinedLength && Position + 8 <= _data.Length
                    && Read16(Position, _littleEndian) == 0xFFFE && Read16(Position + 2, _littleEndian) == 0xE00D)
                {
                    Position += 8;
                }
            }

            return items;
        }

        private void SkipFragments()
        {
            while (Position + 8 <= _data.Length)
            {
                var group = Read16(Position, _littleEndian);
                var element = Read16(Position + 2, _littleEndian);
                var length = Read32(Position + 4, _littleEndian);
                Position += 8;
                if (group == 0xFFFE && element == 0xE0DD)
                {
                    return;
                }

                Position += (int)length;
            }
        }

        private static Encoding EncodingFor(string characterSet)
        {
            var term = characterSet.Split('\\').Select(part => part.Trim('\0', ' ')).LastOrDefault(part => part.Length > 0) ?? string.Empty;
            return term switch
            {
                "ISO_IR 192" => Encoding.UTF8,
                "ISO_IR 100" or "ISO 2022 IR 100" => Encoding.Latin1,
                _ => Encoding.ASCII,
            };
        }

        private ushort Read16(int offset, bool littleEndian) => littleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(_data.AsSpan(offset))
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt16BigEndian(_data.AsSpan(offset));

        private uint Read32(int offset, bool littleEndian) => littleEndian
            ? System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(_data.AsSpan(offset))
            : System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(_data.AsSpan(offset));
    }
}
