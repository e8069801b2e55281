/*
 * Defines the string codes a pairing dry run reports: three overall outcomes of a match attempt,
 * and four states for each rule it evaluated.
 */
namespace QuataVik.DTO.Propojka;

public static class PairingDryRunOutcome
{
    public const string Paired = "PAIRED";
    public const string NotFound = "NOT_FOUND";
    public const string Ambiguous = "AMBIGUOUS";
}

public static class PairingDryRunRuleState
{
    public const string ValueResolved = "VALUE_RESOLVED";
    public const string NoValue = "NO_VALUE";
    public const string MultipleValues = "MULTIPLE_VALUES";
    public const string NotEvaluated = "NOT_EVALUATED";
}
