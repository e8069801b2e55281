/*
 * Configuration description of a font. It holds the character set, bold and italic flags, dot
 * metrics, the point sizes it stands for at given resolutions, and its glyphs. Every value is
 * exposed read-only and filled by the configuration layer.
 */
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class FontConfigurationItem : XConfigurationItem
    {
        private string _characterSet = string.Empty;
        private bool _bold;
        private bool _italic;
        /// <summary>
        /// The dot metrics are bytes, so each configured value must fit in 0 to 255.
        /// </summary>
        private byte _characterHeightDots;
        private byte _maxCharacterWidthDots;
        private byte _spaceCharacterWidthDots;
        private byte _dotsBetweenCharacters;
        private byte _baseLine;
        /// <summary>
        /// Both lists stay null until the configuration layer sets them, because nothing in this
        /// class creates them.
        /// </summary>
        private XConfigurationList<DpiPointSizeConfigurationItem> _dpiPointSizes;
        private XConfigurationList<GlyphConfigurationItem> _glyphs;

        [XConfigurationProperty("", true)]
        public string CharacterSet => _characterSet;
        [XConfigurationProperty("", false, DefaultValue = "false", PickListValues = "true,false")]
        public bool Bold => _bold;
        [XConfigurationProperty("", false, DefaultValue = "false", PickListValues = "true,false")]
        public bool Italic => _italic;
        [XConfigurationProperty("", true)]
        public byte CharacterHeightDots => _characterHeightDots;
        [XConfigurationProperty("", true)]
        public byte MaxCharacterWidthDots => _maxCharacterWidthDots;
        [XConfigurationProperty("", true)]
        public byte SpaceCharacterWidthDots => _spaceCharacterWidthDots;
        [XConfigurationProperty("", true)]
        public byte DotsBetweenCharacters => _dotsBetweenCharacters;
        [XConfigurationProperty("", false, DefaultValue = "0")]
        public byte BaseLine => _baseLine;

        [XConfigurationProperty("", true)]
        public XConfigurationList<DpiPointSizeConfigurationItem> DpiPointSizes => _dpiPointSizes;

        /// <summary>
        /// In the stored text, glyph entries are separated by ';', as set by ListDelimiter.
        /// </summary>
        [XConfigurationProperty("", true, ListDelimiter = ";")]
        public XConfigurationList<GlyphConfigurationItem> Glyphs => _glyphs;
    }
}
