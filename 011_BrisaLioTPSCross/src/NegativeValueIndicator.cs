/*
 * Two negative-number styles; the extra names are aliases that compare equal to them.
 */
namespace BrisaLio.TPS.Cross {
    public enum NegativeValueIndicator {
        LeadingMinus,
        Parentheses,
        MinusSign = LeadingMinus,
        NegativeSign = LeadingMinus,
        Brackets = Parentheses
    }
}
