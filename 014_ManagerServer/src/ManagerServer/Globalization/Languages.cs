using System.Globalization;
using Manager.Globalization;

namespace ManagerServer.Globalization
{
    /// <summary>The language a page is shown in (the customer portal names it in its link).</summary>
    internal static class Languages
    {
        /// <summary>Makes the language current for this request; none or an unknown one leaves English.</summary>
        internal static void SetLanguage(string name) => LanguageInfo.UpdateStrings(name);

        internal static bool IsRightToLeft()
        {
            try
            {
                return CultureInfo.GetCultureInfo(LanguageInfo.Current.Name).TextInfo.IsRightToLeft;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }

    /// <summary>The font a language's script is written in, where the page's default font lacks it.</summary>
    internal static class FontFamilies
    {
        internal static string GetFontFamily(string language)
        {
            switch (language)
            {
                case "ar":
                case "fa":
                case "ur":
                case "dv":
                case "ku":
                    return "Tahoma, Arial, sans-serif";
                case "my":
                    return "'Myanmar Text', Padauk, sans-serif";
                case "si":
                    return "'Iskoola Pota', 'Noto Sans Sinhala', sans-serif";
                default:
                    return null;
            }
        }
    }
}
