using System;
using Avalonia.Data;
using Avalonia.Markup.Xaml;

namespace ZenbeTra.Localization
{
    /// <summary>
    /// {loc:Localize Key}: a one-way binding to Localizer.Instance[Key], so the text follows the
    /// loaded language.
    /// </summary>
    public class LocalizeExtension : MarkupExtension
    {
        public LocalizeExtension(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding($"[{Key}]") { Source = Localizer.Instance, Mode = BindingMode.OneWay };
        }
    }
}
