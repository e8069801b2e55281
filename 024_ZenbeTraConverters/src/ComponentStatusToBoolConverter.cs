using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True when the status is the one given as parameter.
    /// </summary>
    public class ComponentStatusToBoolConverter : EnumConverter<ComponentStatus>
    {
    }
}
