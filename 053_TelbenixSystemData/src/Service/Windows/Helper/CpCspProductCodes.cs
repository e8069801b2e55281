/*
 * Maps a version string to a fixed braced product code.
 */
namespace Telbenix.SystemData.Service.Windows.Helper
{
    internal static class CpCspProductCodes
    {
        private static readonly Dictionary<string, string> ProductCodes = new()
        {
            // gost2012_512:
            { "5.0", "{50F91F80-D397-437C-B0C8-62128DE3B55E}" },

            // gost2012_256:
            { "4.0", "{407E5BA7-6406-40BF-A4DC-3654B8F584C1}" },

            // gost2001_2001_gostR3411_2001_TK_2001:
            { "3.9", "{39D25A86-A5E6-42FC-9C8F-EFA4C138B08C}" },
        };

        /// <summary>
        /// Lookup is an exact string match, so "5.0" is found, while "5.0.12000" or "5" throws a
        /// plain Exception instead of returning null.
        /// </summary>
        internal static string GetProductCodeByVersion(string version)
        {
            if (ProductCodes.TryGetValue(version, out var value))
                return value;
            throw new Exception($"Не удалось получить информацию о продукте с версией [{version}]");
        }
    }
}
