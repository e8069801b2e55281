/*
 * Wraps discovered buckets and providers in observable view-model objects for UI selection and
 * filtering. FilterableBucket identifies a bucket by its ProviderName and BucketName pair and
 * sorts by provider first, then bucket. FilterableProvider identifies and sorts by
 * ProviderBucketPairs.ProviderName alone. Both start selected and with a normal font weight, and
 * ToBucketInfo turns a bucket back into a BucketInfo model.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Converters;
using obveLin.Models;
using obveLin.ViewModels.Data;

namespace obveLin.ViewModels.Misc;

/// <summary>
/// Represents a bucket that can be filtered and selected within the application.
/// <remarks>
///  This class exists becuase DiscoverProvidersAndBucketsAsync() is already heavy, going deeper and creating new classes / model field slows down the app. We need something separate for the UI side that is chalk-full of logic / nice bindings etc.
/// </remarks>
/// </summary>
public sealed partial class FilterableBucket : ObservableObject, ISelectable, IComparable<FilterableBucket>, IEquatable<FilterableBucket>
{
    [ObservableProperty] private string _type = "";
    [ObservableProperty] private string _providerName = "";
    [ObservableProperty] private string _bucketName = "";
    [ObservableProperty] private bool _hasLicense;
    [ObservableProperty] private DateTime _licenseExpiresAt = DateTime.MinValue;
    [ObservableProperty] private bool _licenseExpired;
    /// <summary>
    /// CanSelect is computed from CanMount, so this attribute makes each change to CanMount also
    /// raise PropertyChanged for CanSelect.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(CanSelect))]
    [ObservableProperty] private bool _canMount;
    [ObservableProperty] private string _licenseType = "";
    [ObservableProperty] private string _licenseWarning = "";
    [ObservableProperty] private string _licenseCheckError = "";
    
    /// <summary>
    /// The hash uses the same two names as Equals, so equal buckets hash alike; Type and the
    /// license fields play no part. Both names are settable, so changing one while the bucket is in
    /// a hashed collection leaves it under its old hash.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(BucketName, ProviderName);
    }

    public string BucketProtocolPath => Type.ToLowerInvariant() + "://" + BucketName;
    
    /// <summary>
    /// For example, Type "S3" and BucketName "data" give "/quaronex/s3/data".
    /// </summary>
    public string BucketPath => "/quaronex/" + Type.ToLowerInvariant() + "/" + BucketName;

    #region Equality and comparison operators: ==, !=, <, <=, >, >=

    /// <summary>
    /// Two nulls are equal, a null and a non-null are not, and otherwise value equality through
    /// Equals decides.
    /// </summary>
    public static bool operator ==(FilterableBucket? x, FilterableBucket? y)
    {
        if (x is null)
        {
            return y is null;
        }
        return x.Equals(y);
    }
    
    public static bool operator !=(FilterableBucket? x, FilterableBucket? y)
    {
        return !(x == y);
    }
    
    /// <summary>
    /// Null sorts before any non-null bucket, matching CompareTo returning 1 for a null other: null
    /// &lt; x is true, while null &lt; null is false.
    /// </summary>
    public static bool operator <(FilterableBucket? left, FilterableBucket? right)
    {
        return left is null ? right is not null : left.CompareTo(right) < 0;
    }

    public static bool operator <=(FilterableBucket? left, FilterableBucket? right)
    {
        // A null left is less than or equal to anything, including null.
        return left is null || left.CompareTo(right) <= 0;
    }

    public static bool operator >(FilterableBucket? left, FilterableBucket? right)
    {
        // A null left is never greater.
        return left is not null && left.CompareTo(right) > 0;
    }

    public static bool operator >=(FilterableBucket? left, FilterableBucket? right)
    {
        // A null left is greater than or equal only to another null.
        return left is null ? right is null : left.CompareTo(right) >= 0;
    }

    public int CompareTo(FilterableBucket? other)
    {
        if (other is null)
        {
            return 1;
        }

        // When the provider names match, the first term is zero and the bucket comparison decides.
        // For example, ("p","x") against ("p","y") gives 0*1000 plus a negative value, so the
        // first bucket sorts earlier.
        return String.Compare(ProviderName, other.ProviderName, StringComparison.Ordinal) * 1000 +
               string.Compare(BucketName, other.BucketName, StringComparison.Ordinal);
    }
    
    public override bool Equals(object? o)
    {
        if (o is not FilterableBucket other)
        {
            return false;
        }

        // Non-bucket objects are unequal; buckets go to the typed overload below.
        return Equals(other);
    }

    public bool Equals(FilterableBucket? other)
    {
        if (other is null)
        {
            return false;
        }
        // The comparison is case-sensitive ordinal, so "Data" and "data" count as different
        // buckets.
        return string.Equals(BucketName, other.BucketName, StringComparison.Ordinal) && string.Equals(ProviderName, other.ProviderName, StringComparison.Ordinal);
    }

    #endregion

    [JsonIgnore] [ObservableProperty]
    private bool _isSelected = true;
    /// <summary>
    /// A bucket is selectable only while it can be mounted.
    /// </summary>
    public bool CanSelect => CanMount;
    [JsonIgnore] [ObservableProperty] private string _fontWeight = MiraVioFontWeight.Normal.ToString();

    /// <summary>
    /// Copies the name, type and license state; ProviderName, IsSelected and FontWeight are not
    /// carried into the model.
    /// </summary>
    public BucketInfo ToBucketInfo()
    {
        return new BucketInfo
        {
            Name = BucketName,
            Type = Type,
            Licensed = HasLicense,
            LicenseExpiresAt = LicenseExpiresAt,
            LicenseExpired = LicenseExpired,
            CanMount = CanMount,
            LicenseType = LicenseType,
            LicenseWarning = LicenseWarning,
            LicenseCheckError = LicenseCheckError
        };
    }
}

/// <summary>
/// Represents a filterable provider in the application, which may contain multiple buckets.
/// <remarks>
///  This class exists becuase DiscoverProvidersAndBucketsAsync() is already heavy, going deeper and creating new classes / model field slows down the app. We need something separate for the UI side that is chalk-full of logic / nice bindings etc.
///  </remarks>
/// </summary>
public sealed partial class FilterableProvider : ObservableObject, ISelectable, IComparable<FilterableProvider>, IEquatable<FilterableProvider>
{
    /// <summary>
    /// Provider identity, hash and order all come from this object's ProviderName, so replacing it
    /// changes equality and the hash.
    /// </summary>
    [ObservableProperty] private ProviderBucketPairs _providerBucketPairs = new("", "", []);

    public override int GetHashCode()
    {
        // Hashes the provider name only, in line with Equals.
        return HashCode.Combine(ProviderBucketPairs.ProviderName);
    }

    #region Equality and comparison operators: ==, !=, <, <=, >, >=

    public static bool operator ==(FilterableProvider? x, FilterableProvider? y)
    {
        if (x is null)
        {
            return y is null;
        }
        return x.Equals(y);
    }
    
    public static bool operator !=(FilterableProvider? x, FilterableProvider? y)
    {
        return !(x == y);
    }
    
    public static bool operator <(FilterableProvider? left, FilterableProvider? right)
    {
        // Null ordering follows the same rules as FilterableBucket: null sorts before any non-null
        // provider.
        return left is null ? right is not null : left.CompareTo(right) < 0;
    }

    public static bool operator <=(FilterableProvider? left, FilterableProvider? right)
    {
        return left is null || left.CompareTo(right) <= 0;
    }

    public static bool operator >(FilterableProvider? left, FilterableProvider? right)
    {
        return left is not null && left.CompareTo(right) > 0;
    }

    public static bool operator >=(FilterableProvider? left, FilterableProvider? right)
    {
        return left is null ? right is null : left.CompareTo(right) >= 0;
    }

    public int CompareTo(FilterableProvider? other)
    {
        if (other is null)
        {
            return 1;
        }

        // Providers sort by ordinal provider name; the buckets inside the pairs play no part.
        return String.Compare(ProviderBucketPairs.ProviderName, other.ProviderBucketPairs.ProviderName, StringComparison.Ordinal);
    }
    
    public override bool Equals(object? o)
    {
        if (o is not FilterableProvider other)
        {
            return false;
        }

        return Equals(other);
    }

    public bool Equals(FilterableProvider? other)
    {
        if (other is null)
        {
            return false;
        }
        // Two providers with the same name are equal whatever their bucket lists hold.
        return string.Equals(ProviderBucketPairs.ProviderName, other.ProviderBucketPairs.ProviderName, StringComparison.Ordinal);
    }

    #endregion

    /// <summary>
    /// A provider starts selected, like FilterableBucket.
    /// </summary>
    [ObservableProperty]
    private bool _isSelected = true;
    [ObservableProperty] private string _fontWeight = MiraVioFontWeight.Normal.ToString();
}
