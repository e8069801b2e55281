using System;
using System.Linq;
using Manager.Globalization;

namespace Manager.Query
{
    public static class Language
    {
        /// <summary>The stored language preference of the application (English when none is stored).</summary>
        public static LanguageInfo GetLanguage(ObjectStore objects)
        {
            var language = objects.Get(Guid.Empty).OfType<Model.Language>().SingleOrDefault(x => x.Key == Serialization.Language);
            return LanguageInfo.Get(language?.Value);
        }
    }
}
