/*
 * Printer kinds; RegularPrinter is an alias with the same value as Tag.
 */
namespace BrisaLio.TPS.Cross {
    public enum PrinterType {
        Tag,
        Receipt,
        RegularPrinter = Tag
    }
}
