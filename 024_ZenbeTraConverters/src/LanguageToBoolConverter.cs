/*
 * Binds a Language property to checked states through the generic enum converter.
 */
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    public class LanguageToBoolConverter : EnumConverter<Language>
    {

    }
}
