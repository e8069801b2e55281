/*
 * Looks up language strings by key in a named configuration and falls back to a caller-supplied
 * default when the lookup fails. The two-argument Fetch uses the fixed configuration name
 * "BrisaLio.Core.Configuration.DefaultName". The static Key and Default field pairs give callers
 * the known keys with their fallback texts.
 */
namespace BrisaLio.Core.Configuration
{
    public static class XLanguage
    {
        public static string Fetch(string languageStringKey, string defaultValue)
        {
            return Fetch("BrisaLio.Core.Configuration.DefaultName", languageStringKey, defaultValue);

        }
        public static string Fetch(string configurationName, string languageStringKey, string defaultValue)
        {

            // validate the parameters
            XArgumentChecker.ThrowIfNullOrWhitespace(configurationName, "configurationName");

            XArgumentChecker.ThrowIfNullOrWhitespace(languageStringKey, "languageStringKey");

            XArgumentChecker.ThrowIfNull(defaultValue, "defaultValue");

            string result;
            // A failed lookup, whatever the reason, leaves the default as the result instead of
            // raising an error.
            if (!XConfiguration.TryGetLanguageString(configurationName,
                languageStringKey,
                out result))
            {
                result = defaultValue;
            }

            return result;
        }

        // ------------------------------------------------------------
        // a complete list of all known valid language values
        // ------------------------------------------------------------

        /// <summary>
        /// The key and default values for language string: ViewFormStatusBarCurrentUser
        /// </summary>
        public static readonly string ViewFormStatusBarCurrentUserKey = "ViewFormStatusBarCurrentUser";
        public static readonly string ViewFormStatusBarCurrentUserDefault = "";

        /// <summary>
        /// The key and default values for language string: NextScheduledLogOffTimeDisplayMessageFormat
        /// </summary>
        public static readonly string NextScheduledLogOffTimeDisplayMessageFormatKey = "NextScheduledLogOffTimeDisplayMessageFormat";
        public static readonly string NextScheduledLogOffTimeDisplayMessageFormatDefault = "   (Next scheduled log off at {0})";


    }
}
