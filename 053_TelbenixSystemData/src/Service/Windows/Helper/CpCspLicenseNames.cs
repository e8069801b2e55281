namespace Telbenix.SystemData.Service.Windows.Helper
{
    internal static class CpCspLicenseNames
    {
        /// <summary>
        /// !!!Порядок имеет значение!!!
        /// Сначало проверяем первые, потом вторые.
        /// </summary>
        private static readonly string[] LicenseNames =
        {
            "CPCSPLicense.CPCSPLicense",

            "CPCSPLicense.CPCSPLicence",

            "CPCSPLicence.CPCSPLicence",
        };

        /// <summary>
        /// Callers must try the names in the order listed, since the order carries meaning.
        /// </summary>
        internal static IEnumerable<string> GetLicenseNames() => LicenseNames;
    }
}
