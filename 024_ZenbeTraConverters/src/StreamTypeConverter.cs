using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True when the stream type is the one given as parameter (the checked stream menu item).
    /// </summary>
    public class StreamTypeConverter : EnumConverter<StreamType>
    {
    }
}
