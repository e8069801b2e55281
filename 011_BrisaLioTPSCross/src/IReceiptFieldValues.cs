/*
 * Name-keyed field store that the receipt data classes and ReceiptPrintJob implement.
 */
namespace BrisaLio.TPS.Cross {
    public interface IReceiptFieldValues {
        bool ContainsValue(string valueName);

        bool TryGetValue(string valueName, out object value);

        void AddFieldValue(string valueName, object value);
    }
}
