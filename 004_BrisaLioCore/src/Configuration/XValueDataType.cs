namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// XValueDataType specifies the .NET type of the Value data item in the configuration file.
    /// </summary>
    public enum XValueDataType
    {
        /// <summary>
        /// Undefined is 0, so an unset value reads as Undefined. Inserting a member renumbers every
        /// member after it.
        /// </summary>
        Undefined,
        Boolean,
        Character,
        String,
        Byte,
        Int16,
        Int32,
        Int64,
        UInt16,
        UInt32,
        UInt64,
        Decimal,
        Single,
        Double,
        Object,
        Enum
    }
}
