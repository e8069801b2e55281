using System;
using System.Globalization;

namespace Manager.Globalization
{
    /// <summary>Names of the countries a business is set in.</summary>
    public static class Locales
    {
        /// <summary>The country's name in its own language (the country code itself when .NET knows no such region).</summary>
        public static string GetNativeName(string country)
        {
            try
            {
                return new RegionInfo(country).NativeName;
            }
            catch (ArgumentException)
            {
                return country;
            }
        }
    }
}

namespace Manager.Localizations
{
    /// <summary>The objects a country's localization brings to a business set in it (its reports, …).</summary>
    public static class Localizations
    {
        /// <summary>The tree holds no country's localization: each brings none.</summary>
        public static Model.Object[] Get(string country) => new Model.Object[0];
    }
}
