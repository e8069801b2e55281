namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the printer programming language.
    /// </summary>
    public enum PrinterLanguage
    {
        /// <summary>
        /// Approved values for PrinterLanguage are defined in IEC 62224-1, section 3.5
        /// </summary>
        EPL,
        /// <summary>
        /// Approved values for PrinterLanguage are defined in IEC 62224-1, section 3.5
        /// </summary>
        TSPL,
        /// <summary>
        /// Approved values for PrinterLanguage are defined in IEC 62224-1, section 3.5
        /// </summary>
        ZPL,
        /// <summary>
        /// Approved values for PrinterLanguage are defined in IEC 62224-1, section 3.5
        /// </summary>
        ZPLII,
        /// <summary>
        /// Approved values for PrinterLanguage are defined in IEC 62224-1, section 3.5
        /// </summary>
        IPL
    }
}
