using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True when the view type is the one given as parameter.
    /// </summary>
    public class ViewTypeToBoolConverter : EnumConverter<ViewType>
    {
    }
}
