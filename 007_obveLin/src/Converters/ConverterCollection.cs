using Avalonia.Data.Converters;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/avaloniaui", "obveLin.Converters")]

namespace obveLin.Converters;

/// <summary>
/// Converters the views take with x:Static.
/// </summary>
public static class ConverterCollection
{
    /// <summary>The chevron icon of an expander toggle: down when open, right when closed.</summary>
    public static readonly IValueConverter ChevronOpenOrClosedConverter =
        new FuncValueConverter<bool?, string>(open => open == true ? "fa-solid fa-chevron-down" : "fa-solid fa-chevron-right");
}
