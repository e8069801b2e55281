/*
 * Binds a LogLevel property to checked states through the generic enum converter.
 */
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    public class LogLevelToBoolConverter : EnumConverter<LogLevel>
    {
      
    }
}
