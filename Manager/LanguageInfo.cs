using System.Globalization;
using System.Linq;
using System.Threading;

namespace Manager.Globalization
{
    /// <summary>A language the interface can be shown in; Current is the one the strings follow.</summary>
    public sealed class LanguageInfo
    {
        /// <summary>The languages the interface is translated into (the translation counts list the same).</summary>
        static readonly string[] names = { "af", "ar", "az", "be", "bg", "bn", "bo", "bs", "ca", "cs", "da", "de", "dv", "el", "en-GB", "en-US", "es", "et", "fa", "fi", "fr", "fy", "gl", "gu", "he", "hi", "hr", "ht", "hu", "hy", "id", "is", "it", "ja", "ka", "kk", "kn", "ko", "ku", "lt", "lv", "mk", "ml", "mn", "ms", "mt", "my", "ne", "nl", "no", "pl", "pt", "ro", "ru", "si", "sk", "sl", "so", "sq", "sr", "sv", "sw", "ta", "te", "th", "tr", "uk", "ur", "vi", "zh-CN", "zh-HK", "zh-TW" };

        public static LanguageInfo Current { get; private set; } = Get("en-US");

        public string Name { get; }
        public string NativeName { get; }
        public string EnglishName { get; }

        LanguageInfo(string name, string nativeName, string englishName)
        {
            Name = name;
            NativeName = nativeName;
            EnglishName = englishName;
        }

        public static LanguageInfo Get(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || !names.Contains(name))
                name = "en-US";
            try
            {
                var culture = CultureInfo.GetCultureInfo(name);
                return new LanguageInfo(name, culture.NativeName, culture.EnglishName);
            }
            catch (CultureNotFoundException)
            {
                return new LanguageInfo(name, name, name);
            }
        }

        public static LanguageInfo[] GetAll() => names.Select(Get).ToArray();

        /// <summary>Makes the language current: the strings and the formats follow it.</summary>
        public static void UpdateStrings(string name)
        {
            Current = Get(name);
            try
            {
                var culture = CultureInfo.GetCultureInfo(Current.Name);
                Thread.CurrentThread.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
            catch (CultureNotFoundException)
            {
            }
        }
    }
}
