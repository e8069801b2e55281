/*
 * Wraps the number of days left before a license expires and flags renewal at 30 days or fewer.
 */
namespace obveLin.Models;

public sealed class LicenseExpiryStatus
{
    public static readonly LicenseExpiryStatus EXPIRED = new(0);

    public int DaysRemaining { get; }
    public bool ShouldRenew => DaysRemaining <= 30;

    public LicenseExpiryStatus(int daysRemaining = 0)
    {
        DaysRemaining = daysRemaining;
    }
}
