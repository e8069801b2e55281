/*
 * Static access point to the print server's configuration. Each property reads one named section
 * under Config.Name from XConfiguration and returns that section's values. Helper methods pick the
 * tag or receipt section by PrinterType to list, add or remove printers. Nothing is cached here,
 * so every property access goes back to XConfiguration. The printer section names are also used to
 * build the two User subfolder paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    public class Config
    {
        public const string Name = "BrisaLio.TPS.PrintServer";
        public const string TagPrintersSectionName = "TagPrinters";
        public const string ReceiptPrintersSectionName = "ReceiptPrinters";

        /// <summary>
        /// The path is relative. Path.Combine joins it with the platform separator, giving
        /// "User\TagPrinters" on Windows.
        /// </summary>
        public static string TagPrinterConfigurationFolder { get { return Path.Combine("User", TagPrintersSectionName); } }
        public static string ReceiptPrinterConfigurationFolder { get { return Path.Combine("User", ReceiptPrintersSectionName); } }

        /// <summary>
        /// Keeps only the tweaks whose PrinterModelName equals the argument, using case-sensitive
        /// ordinal string equality. Distinct then drops duplicates, and the rest are keyed by
        /// TagName. ToDictionary throws ArgumentException if two remaining tweaks share a TagName.
        /// An unknown model name yields an empty dictionary.
        /// </summary>
        public static Dictionary<string, TagTweakConfigurationItem> PrepareTagTweaks(string printerModelName)
        {
            return XConfiguration.GetSection<TagTweakConfigurationItem>(Config.Name, "TagTweaks").Values.
                Where(t => t.PrinterModelName == printerModelName).Distinct().ToDictionary(t => t.TagName);
        }

        public static IEnumerable<TagPrinterModelConfigurationItem> TagPrinterModels
        {
            get { return XConfiguration.GetSection<TagPrinterModelConfigurationItem>(Config.Name, "TagPrinterModels").Values; }
        }
        public static IEnumerable<TagMediaConfigurationItem> TagMedia
        {
            get { return XConfiguration.GetSection<TagMediaConfigurationItem>(Config.Name, "TagMedia").Values; }
        }
        public static IEnumerable<PrinterConfigurationItem> TagPrinters
        {
            get { return XConfiguration.GetSection<PrinterConfigurationItem>(Config.Name, TagPrintersSectionName).Values; }
        }
        public static IEnumerable<TagConfigurationItem> Tags
        {
            get { return XConfiguration.GetSection<TagConfigurationItem>(Config.Name, "Tags").Values; }
        }
        public static IEnumerable<FontConfigurationItem> Fonts
        {
            get { return XConfiguration.GetSection<FontConfigurationItem>(Config.Name, "Fonts").Values; }
        }
        public static IEnumerable<ReceiptPrinterModelConfigurationItem> ReceiptPrinterModels
        {
            get { return XConfiguration.GetSection<ReceiptPrinterModelConfigurationItem>(Config.Name, "ReceiptPrinterModels").Values; }
        }
        public static IEnumerable<ReceiptPrinterConfigurationItem> ReceiptPrinters
        {
            get { return XConfiguration.GetSection<ReceiptPrinterConfigurationItem>(Config.Name, ReceiptPrintersSectionName).Values; }
        }
        public static IEnumerable<ReceiptConfigurationItem> Receipts
        {
            get { return XConfiguration.GetSection<ReceiptConfigurationItem>(Config.Name, "Receipts").Values; }
        }
        public static IEnumerable<ReceiptBlockConfigurationItem> ReceiptBlocks
        {
            get { return XConfiguration.GetSection<ReceiptBlockConfigurationItem>(Config.Name, "ReceiptBlocks").Values; }
        }
        /// <summary>
        /// Same item type as ReceiptBlocks, but read from a separate section.
        /// </summary>
        public static IEnumerable<ReceiptBlockConfigurationItem> ReceiptRepeaterBlocks
        {
            get { return XConfiguration.GetSection<ReceiptBlockConfigurationItem>(Config.Name, "ReceiptRepeaterBlocks").Values; }
        }

        /// <summary>
        /// Any PrinterType other than Tag or Receipt falls through to the tag printer models.
        /// </summary>
        public static IEnumerable<PrinterModelConfigurationItem> GetPrinterModelConfigurationItems(PrinterType printerType)
        {
            switch (printerType)
            {
                case PrinterType.Tag: return TagPrinterModels;
                case PrinterType.Receipt: return ReceiptPrinterModels;
            }
            return TagPrinterModels;
        }

        /// <summary>
        /// Uses the same fallback as above: any unlisted PrinterType returns the tag printers.
        /// </summary>
        public static IEnumerable<PrinterConfigurationItem> GetPrinterConfigurationItems(PrinterType printerType)
        {
            switch (printerType)
            {
                case PrinterType.Tag: return TagPrinters;
                case PrinterType.Receipt: return ReceiptPrinters;
            }
            return TagPrinters;
        }

        /// <summary>
        /// Maps Receipt to the receipt printers section and every other type to the tag section,
        /// matching the fallbacks above. The returned bool is whatever TryAddConfigurationItem
        /// reports.
        /// </summary>
        public static bool AddPrinter(PrinterType printerType, PrinterConfigurationItem printerConfigurationItem)
        {
            string sectionName;
            switch (printerType)
            {
                case PrinterType.Receipt:
                    sectionName = ReceiptPrintersSectionName;
                    break;
                case PrinterType.Tag:
                default:
                    sectionName = TagPrintersSectionName;
                    break;
            }
            return XConfiguration.TryAddConfigurationItem(Config.Name, sectionName, printerConfigurationItem);
        }

        /// <summary>
        /// Uses the same section mapping as AddPrinter and removes the entry by printer name. It
        /// returns no value, so the caller gets no result back from here.
        /// </summary>
        public static void RemovePrinter(PrinterType printerType, string printerName)
        {
            string sectionName;
            switch (printerType)
            {
                case PrinterType.Receipt:
                    sectionName = ReceiptPrintersSectionName;
                    break;
                case PrinterType.Tag:
                default:
                    sectionName = TagPrintersSectionName;
                    break;
            }
            XConfiguration.RemoveConfigurationItem(Config.Name, sectionName, printerName);
        }
    }
}
