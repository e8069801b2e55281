using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeTra.Core.Utils
{
    /// <summary>
    /// Implements a data size in bytes which can be displayed in B, KB, MB and GB.
    /// </summary>
    [Serializable]
    public partial struct DataSize : IFormattable, IComparable<DataSize>, IComparable, IConvertible, IEquatable<DataSize>, IXmlSerializable
    {
        /// <summary>
        /// Number of bytes in a byte data.
        /// </summary>
        public const long ByteSize = 1;
        /// <summary>
        /// Number of bytes in a kilobyte data.
        /// </summary>
        public const long KilobyteSize = 1024;
        /// <summary>
        /// Number of bytes in a megabyte data.
        /// </summary>
        public const long MegabyteSize = 1048576;
        /// <summary>
        /// Number of bytes in a gigabyte data.
        /// </summary>
        public const long GigabyteSize = 1073741824;
        /// <summary>
        /// Number of bytes in a terabyte data.
        /// </summary>
        public const long TerabyteSize = 1099511627776;

        /// <summary>
        /// The suffix used in toString representation (Bytes)
        /// </summary>
        public const string ByteSuffix = "Bps";
        /// <summary>
        /// The suffix used in toString representation (Kilobytes)
        /// </summary>
        public const string KilobyteSuffix = "Kbps";
        /// <summary>
        /// The suffix used in toString representation (Megabytes)
        /// </summary>
        public const string MegabyteSuffix = "Mbps";
        /// <summary>
        /// The suffix used in toString representation (Gigabytes)
        /// </summary>
        public const string GigabyteSuffix = "Gbps";
        /// <summary>
        /// The suffix used in toString representation (Terabytes)
        /// </summary>
        public const string TerabyteSuffix = "Tbps";

        /// <summary>
        /// The size in bytes.
        /// </summary>
        private long bytes;

        /// <summary>
        /// Constructs a new DataSize from a byte count.
        /// </summary>
        /// <param name="bytes">The base size in bytes.</param>
        public DataSize(long bytes)
        {
            // Any long is accepted, negative values included; no unit or range check happens here.
            this.bytes = bytes;
        }

        /// <summary>
        /// Gets the total size in TerraBytes.
        /// </summary>
        public decimal TotalTerabytes
        {
            // Decimal division keeps the fraction; nothing is rounded until ToString formats the
            // value.
            get { return (decimal)bytes / TerabyteSize; }
        }

        /// <summary>
        /// Gets the total size in GigaBytes.
        /// </summary>
        public decimal TotalGigabytes
        {
            get { return (decimal)bytes / GigabyteSize; }
        }

        /// <summary>
        /// Gets the total size in MegaBytes.
        /// </summary>
        public decimal TotalMegabytes
        {
            get { return (decimal)bytes / MegabyteSize; }
        }

        /// <summary>
        /// Gets the total size in KiloBytes.
        /// </summary>
        public decimal TotalKilobytes
        {
            // For example, 1536 bytes give exactly 1.5 here.
            get { return (decimal)bytes / KilobyteSize; }
        }

        /// <summary>
        /// Gets the total size in Bytes.
        /// </summary>
        public decimal TotalBytes
        {
            get { return bytes; }
        }

        /// <summary>
        /// Gets the number of whole bytes represented by this DataSize.
        /// </summary>
        public long Bytes
        {
            get { return bytes; }
        }

        /// <summary>
        /// Parses a string into a data size (Bytes)
        /// </summary>
        /// <param name="input">The string to parse.</param>
        /// <returns>A DataSize.</returns>
        public static DataSize Parse(string input)
        {
            // Null is rejected here so it surfaces as ArgumentNullException; empty or unparsable
            // text becomes the FormatException below.
            if (input == null)
                throw new ArgumentNullException("input");

            DataSize value;
            if (TryParse(input, out value))
                return value;
            else
                throw new FormatException("Could not parse the specified string into a DataSize.");
        }

        /// <summary>
        /// Attempt to convert a string to a DataSize value.  If the string does not represent a data size (either because it
        /// does not denote a unit quantity or because the number is not recognized as an integer) , false
        /// is returned.
        /// </summary>
        /// <param name="input">The string to parse.</param>
        /// <param name="dataSize">On success, the DataSize value represented by the string.</param>
        /// <returns>True on success, otherwise False.</returns>
        public static bool TryParse(string input, out DataSize dataSize)
        {
            // A bare number with no unit is accepted and read as bytes.
            return TryParse(input, false, out dataSize);
        }

        /// <summary>
        /// Attempt to convert a string to a DataSize value.  If the string does not represent a data size (either because it
        /// does not denote a unit quantity or because the number is not recognized as an integer) , false
        /// is returned.
        /// </summary>
        /// <param name="input">The string to parse.</param>
        /// <param name="requireUnit">If true, an explicit unit is expected in the input string (for example, 41B).</param>
        /// <param name="dataSize">On success, the DataSize value represented by the string.</param>
        /// <returns>True on success, otherwise False.</returns>
        public static bool TryParse(string input, bool requireUnit, out DataSize dataSize)
        {
            // The out value is the zero size on every failure path.
            dataSize = new DataSize();

            if (string.IsNullOrEmpty(input))
                return false;

            // Only outer whitespace is removed; the inner space decides the split below.
            input = input.Trim();

            string numberPart = null, unitPart = null;

            // The number and unit must be separated by a space: "5 MB" parses, while "5MB" takes
            // the unit-less branch and then fails as a number. Only the first space splits, so "1
            // 000 KB" gives the unit "000 KB" and fails.
            int spaceIndex = input.IndexOf(' ');
            if (spaceIndex > -1)
            {
                numberPart = input.Substring(0, spaceIndex).Trim();
                unitPart = input.Substring(spaceIndex + 1).Trim();
            }
            else
            {
                if (requireUnit)
                    return false;

                // Without a space the whole text must be a number and is taken as bytes.
                numberPart = input;
                unitPart = "B";
            }

            decimal number = new decimal();
            // NumberStyles.Number with a null provider uses the current culture, so decimal and
            // group separators depend on it; a leading sign and fractions are allowed.
            if (decimal.TryParse(numberPart, NumberStyles.Number, null, out number))
            {
                // Units match case-insensitively; an unknown unit returns false rather than
                // falling back to bytes.
                switch (unitPart.ToUpper(CultureInfo.InvariantCulture))
                {
                    case "KBYTE":
                    case "KB":
                    case "KBYTES":
                    case "KILOBYTE":
                    case "KILOBYTES":
                    case "K":
                        // Each unit branch scales to bytes and then jumps to the byte case, so the
                        // conversion and the success result live in one place.
                        number *= KilobyteSize;
                        goto case "BYTE";

                    case "MEGS":
                    case "MBYTE":
                    case "MB":
                    case "MBYTES":
                    case "MEGABYTE":
                    case "MEGABYTES":
                    case "MEG":
                    case "M":
                        number *= MegabyteSize;
                        goto case "BYTE";

                    case "GIGS":
                    case "GBYTE":
                    case "GB":
                    case "GBYTES":
                    case "GIGABYTE":
                    case "GIGABYTES":
                    case "GIG":
                    case "G":
                        number *= GigabyteSize;
                        goto case "BYTE";

                    case "TBYTE":
                    case "TB":
                    case "TBYTES":
                    case "TERABYTE":
                    case "TERABYTES":
                    case "T":
                        number *= TerabyteSize;
                        goto case "BYTE";

                    case "BYTE":
                    case "BYTES":
                    case "B":
                        // The cast truncates toward zero: "1.5 KB" gives 1536 bytes and "0.7 B"
                        // gives 0. A result beyond the long range throws OverflowException instead
                        // of returning false, as does a decimal overflow in the scaling above.
                        dataSize = new DataSize((long)number);
                        return true;

                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares two data sizes
        /// </summary>
        /// <param name="x">The first size</param>
        /// <param name="y">The second size</param>
        /// <returns>An Integer</returns>
        public static int Compare(DataSize x, DataSize y)
        {
            return x.CompareTo(y);
        }

        /// <summary>
        /// Determines if two sizes are equal.
        /// </summary>
        /// <param name="x">The first size</param>
        /// <param name="y">The second size</param>
        /// <returns>True if they are equal, otherwise false.</returns>
        public static bool Equals(DataSize x, DataSize y)
        {
            return x.Equals(y);
        }

        /// <summary>
        /// Determines if this data size equals another object.
        /// </summary>
        /// <param name="obj">The comparison.</param>
        /// <returns>True if obj is a DataSize of the same size, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // Only a boxed DataSize can be equal; any other type, a boxed long with the same count
            // included, is unequal.
            return obj is DataSize && Equals((DataSize)obj);
        }

        /// <summary>
        /// Gets the hash code of this data size.
        /// </summary>
        /// <returns>The hash code of the byte count.</returns>
        public override int GetHashCode()
        {
            // Hashing the byte count keeps equal sizes hashing alike, matching Equals and ==.
            return bytes.GetHashCode();
        }

        #region IComparable<DataSize> Members

        /// <summary>
        /// Compares this instance of DataSize to another instance.
        /// </summary>
        /// <param name="other">The instance against which this is compared.</param>
        /// <returns>-1 if this &lt; other, 0 if this == other, 1 if this &gt; other.</returns>
        public int CompareTo(DataSize other)
        {
            return bytes.CompareTo(other.bytes);
        }

        #endregion IComparable<DataSize> Members

        #region IComparable Members

        /// <summary>
        /// Implement IComparable.CompareTo.
        /// </summary>
        /// <param name="obj">Another object to compare against.</param>
        /// <returns>
        /// A value that indicates the lexical relationship between the two comparands.
        /// Less than zero = this instance precedes <paramref name="obj"/> in the sort order. 
        /// Zero = this instance occurs in the same position in the sort order as <paramref name="obj"/>. 
        /// Greater than zero = this instance follows <paramref name="obj"/> in the sort order.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Null and any non-DataSize argument throw ArgumentException.
            if (obj is DataSize)
                return CompareTo((DataSize)obj);
            else
                throw new ArgumentException("Compared value is not a DataSize.", "obj");
        }

        #endregion IComparable Members

        #region IConvertible Members

        System.TypeCode IConvertible.GetTypeCode()
        {
            // Reported as Int64 because the value is the long byte count.
            return TypeCode.Int64;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return bytes != 0;
        }

        /// <summary>
        /// The narrowing conversions cast the long directly, so in an unchecked build an
        /// out-of-range count keeps only its low bits: 300 bytes as a byte gives 44.
        /// </summary>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return (byte)bytes;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // Char and DateTime have no mapping from a byte count and always throw.
            throw new InvalidCastException("Cannot convert from Einstein.DataSize to System.Char.");
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot convert from Einstein.DataSize to System.DateTime.");
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return bytes;
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return bytes;
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return (short)bytes;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return (int)bytes;
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return bytes;
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return (sbyte)bytes;
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return bytes;
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            // Text conversion uses the automatic unit format, for example "1.50 Kbps" for 1536
            // bytes under an English culture.
            return ToString("A", provider);
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            IConvertible self = this;

            // Each target type is routed to the matching interface method, so the same casting and
            // throwing rules apply; a type not listed throws InvalidCastException.
            if (conversionType == typeof(string))
                return self.ToString(provider);
            else if (conversionType == typeof(DataSize))
                return this;
            else if (conversionType == typeof(uint))
                return self.ToUInt32(provider);
            else if (conversionType == typeof(int))
                return self.ToInt32(provider);
            else if (conversionType == typeof(ulong))
                return self.ToUInt64(provider);
            else if (conversionType == typeof(long))
                return self.ToInt64(provider);
            else if (conversionType == typeof(float))
                return self.ToSingle(provider);
            else if (conversionType == typeof(double))
                return self.ToDouble(provider);
            else if (conversionType == typeof(decimal))
                return self.ToDecimal(provider);
            else if (conversionType == typeof(byte))
                return self.ToByte(provider);
            else if (conversionType == typeof(sbyte))
                return self.ToSByte(provider);
            else if (conversionType == typeof(ushort))
                return self.ToUInt16(provider);
            else if (conversionType == typeof(short))
                return self.ToInt16(provider);
            else if (conversionType == typeof(bool))
                return self.ToBoolean(provider);
            else if (conversionType == typeof(DateTime))
                return self.ToDateTime(provider);
            else if (conversionType == typeof(char))
                return self.ToChar(provider);

            throw new InvalidCastException("Unable to convert DataSize to the requested type.");
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return (ushort)bytes;
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return (uint)bytes;
        }

        /// <summary>
        /// A negative count becomes a very large unsigned value.
        /// </summary>
        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return (ulong)bytes;
        }

        #endregion

        #region IEquatable<DataSize> Members

        /// <summary>
        /// Determines if this data size equals another.
        /// </summary>
        /// <param name="other">The comparison.</param>
        /// <returns>True if they are equal, otherwise false.</returns>
        public bool Equals(DataSize other)
        {
            return bytes == other.bytes;
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Returns an XmlSchema that represents the XML serialization used for this object.
        /// </summary>
        /// <returns>The XmlSchema for the serialization.</returns>
        XmlSchema IXmlSerializable.GetSchema()
        {
            // No schema is supplied; IXmlSerializable expects null here.
            return null;
        }

        /// <summary>
        /// Generate an instance from an XML document.
        /// </summary>
        /// <param name="reader">The XmlReader over the document.</param>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // The element holds a plain byte count with no unit; ReadElementContentAsLong consumes
            // the element, and non-numeric content throws.
            bytes = reader.ReadElementContentAsLong();
        }

        /// <summary>
        /// Generate an XML document from an instance.
        /// </summary>
        /// <param name="writer">The XmlWriter to write to.</param>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only the byte count is written as element text, the same form ReadXml reads back.
            writer.WriteValue(bytes);
        }

        #endregion IXmlSerializable Members

        #region Implementation

        /// <summary>
        /// The regex used to parse formatted strings.
        /// </summary>
        private static readonly Regex formatRegex = new Regex(
            "(?<unit>A|B|K|M|G|T)(?<precision>\\d+)?(?<nosuffix>\\*)?",
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.ExplicitCapture);

        #endregion Implementation

    }
}
