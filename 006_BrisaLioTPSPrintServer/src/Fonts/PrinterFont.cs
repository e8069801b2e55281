using System.Linq;
using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.PrintServer.Fonts
{
    /// <summary>
    /// A configured font as a tag printer holds it: the glyphs to download, the rotation(s) it is
    /// needed in (0 upright, 1 turned 90 degrees, 2 both, -1 not yet known), and the alias the
    /// printer knows it by once downloaded.
    /// </summary>
    public class PrinterFont
    {
        public PrinterFont(string fontName, FontConfigurationItem configurationItem, int characterRotation)
        {
            FontName = fontName;
            ConfigurationItem = configurationItem;
            CharacterRotation = characterRotation;
            PrinterFontAliasName = string.Empty;
        }

        public string FontName { get; }
        public FontConfigurationItem ConfigurationItem { get; }
        public int CharacterRotation { get; set; }
        public string PrinterFontAliasName { get; set; }
        /// <summary>Rendered by the printer's own fonts instead of downloaded glyphs.</summary>
        public bool UseFallback { get; set; }

        /// <summary>The name the font is stored under in the printer's memory.</summary>
        public string PrinterFontName
        {
            get { return "FNT" + PrinterFontAliasName; }
        }

        public int HeightDots
        {
            get { return ConfigurationItem.CharacterHeightDots; }
        }

        public int DotsBetweenCharacters
        {
            get { return ConfigurationItem.DotsBetweenCharacters; }
        }

        public string CharacterSet
        {
            get { return ConfigurationItem.CharacterSet; }
        }

        /// <summary>The glyph of the character, or the font's default glyph when it has none.</summary>
        public GlyphConfigurationItem GetGlyph(char character)
        {
            return ConfigurationItem.Glyphs?.FirstOrDefault(g => g.Character == character)
                ?? GlyphConfigurationItem.CreateDefaultGlyph(FontName);
        }

        public int GetCharacterWidthInDots(char character)
        {
            if (character == ' ')
                return ConfigurationItem.SpaceCharacterWidthDots + DotsBetweenCharacters;
            return GetGlyph(character).WidthDots + DotsBetweenCharacters;
        }

        /// <summary>The printed width of the text; false (with the characters) when some are not in the character set.</summary>
        public bool GetStringWidthInDots(string value, int fontWidthMultiplier, out int widthInDots, out string error)
        {
            widthInDots = 0;
            error = null;
            if (string.IsNullOrEmpty(value))
                return true;
            foreach (char c in value)
                widthInDots += GetCharacterWidthInDots(c) * fontWidthMultiplier;
            string missing = new string(value.Where(c => c != ' ' && CharacterSet.IndexOf(c) < 0).Distinct().ToArray());
            if (missing.Length > 0)
            {
                error = $"Font '{FontName}' has no glyph for '{missing}'";
                return false;
            }
            return true;
        }
    }
}
