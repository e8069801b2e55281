using System.Collections.Generic;
using System.Linq;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.TagPrinters;

namespace BrisaLio.TPS.PrintServer.Fonts
{
    /// <summary>
    /// The fonts a tag printer currently holds, by font name. Diff tells which ones a tag needs
    /// that the printer lacks (or holds in the wrong rotation).
    /// </summary>
    public class PrinterFonts
    {
        private const string AliasNames = "abcdefghijklmnopqrstuvwxyz";
        private readonly TagFontRepository _tagFontRepository;
        private readonly Dictionary<string, PrinterFont> _fonts = new Dictionary<string, PrinterFont>();
        private readonly object _lock = new object();

        public PrinterFonts(PrinterDpi dpi, ref PrintServerErrors errors)
        {
            _tagFontRepository = TagFontRepository.Initialize(dpi, ref errors);
        }

        /// <summary>
        /// False when the printer already holds every font of the tag in a rotation that covers
        /// its use; else the fonts to delete (held in another rotation) and to add.
        /// </summary>
        public bool Diff(string tagName, out List<PrinterFont> oldFonts, out List<PrinterFont> newFonts)
        {
            oldFonts = new List<PrinterFont>();
            newFonts = new List<PrinterFont>();
            IEnumerable<PrinterFont> tagFonts = _tagFontRepository?.GetFonts(tagName);
            if (tagFonts == null)
                return false;
            lock (_lock)
            {
                foreach (PrinterFont needed in tagFonts)
                {
                    PrinterFont held;
                    if (_fonts.TryGetValue(needed.FontName, out held))
                    {
                        if (held.CharacterRotation == needed.CharacterRotation || held.CharacterRotation == 2)
                            continue;
                        oldFonts.Add(held);
                        newFonts.Add(new PrinterFont(needed.FontName, needed.ConfigurationItem, 2));
                        continue;
                    }
                    newFonts.Add(needed);
                }
            }
            return oldFonts.Count > 0 || newFonts.Count > 0;
        }

        public PrinterFont AddFont(FontConfigurationItem fontConfigurationItem, int characterRotation)
        {
            lock (_lock)
            {
                var used = new HashSet<string>(_fonts.Values.Select(f => f.PrinterFontAliasName));
                var font = new PrinterFont(fontConfigurationItem.Name, fontConfigurationItem, characterRotation)
                {
                    PrinterFontAliasName = AliasNames.Select(c => c.ToString()).FirstOrDefault(a => !used.Contains(a)) ?? string.Empty
                };
                _fonts[font.FontName] = font;
                return font;
            }
        }

        public void DeleteFont(string printerFontAliasName)
        {
            lock (_lock)
            {
                foreach (var font in _fonts.Values.Where(f => f.PrinterFontAliasName == printerFontAliasName).ToList())
                    _fonts.Remove(font.FontName);
            }
        }

        public PrinterFont GetPrinterFont(string fontName)
        {
            lock (_lock)
            {
                PrinterFont font;
                _fonts.TryGetValue(fontName, out font);
                return font;
            }
        }

        public string GetPrinterFontAliasName(string fontName)
        {
            return GetPrinterFont(fontName)?.PrinterFontAliasName ?? string.Empty;
        }

        public List<string> GetPrinterFontAliasNames()
        {
            lock (_lock)
            {
                return _fonts.Values.Select(f => f.PrinterFontAliasName).ToList();
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _fonts.Clear();
            }
        }
    }
}
