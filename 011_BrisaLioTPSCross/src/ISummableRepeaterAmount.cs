/*
 * Amount that ReceiptData.TryGetRepeaterSum adds up; null amounts are skipped.
 */
namespace BrisaLio.TPS.Cross {
    public interface ISummableRepeaterAmount {
        System.Nullable<decimal> SummableAmount { get; }
    }
}
