using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace ZenbeTra.Core.Misc
{
    /// <summary>
    /// Chainable helpers for controls built in code.
    /// </summary>
    public static class StyledElementExtensions
    {
        /// <summary>Adds the style classes and gives the element back.</summary>
        public static T AddClasses<T>(this T element, params string[] classes) where T : StyledElement
        {
            element.Classes.AddRange(classes);
            return element;
        }

        /// <summary>
        /// Binds the property to a property of source (the element's data context when source is
        /// null) and gives the element back.
        /// </summary>
        public static T Bind<T>(this T element, AvaloniaProperty property, AvaloniaProperty sourceProperty,
            BindingMode mode, IValueConverter converter, object source) where T : AvaloniaObject
        {
            var binding = new Binding(sourceProperty.Name, mode) { Converter = converter };
            if (source != null)
                binding.Source = source;
            element.Bind(property, binding);
            return element;
        }
    }
}
