/*
 * Text box that strips whatever matches Pattern: typed input that matches is discarded before it
 * is inserted, and other text changes, such as a paste or a binding, are cleaned by removing every
 * match shortly afterward. An empty Pattern disables both.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace ZenbeTra.Dialogs.Prompt;

public class TextBoxRegex : TextBox
{
    public static readonly StyledProperty<string> PatternProperty =
        AvaloniaProperty.Register<TextBoxRegex, string>(nameof(Pattern), string.Empty);

    public string Pattern
    {
        get => GetValue(PatternProperty);
        set => SetValue(PatternProperty, value);
    }

    static TextBoxRegex()
    {
        TextProperty.Changed.AddClassHandler<TextBoxRegex>((x, _) => x.OnTextPropertyChanged());
    }

    /// <summary>
    /// Reuses the stock TextBox style and template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBox);

    protected override void OnTextInput(TextInputEventArgs e)
    {
        if (!string.IsNullOrEmpty(Pattern) && Regex.IsMatch(e.Text, Pattern))
        {
            return;
        }

        base.OnTextInput(e);
    }

    private const int Delay = 10;

    private async void OnTextPropertyChanged()
    {
        // Runs 10 ms after the change; setting Text raises this handler again for the new text.
        await Task.Delay(Delay);

        if (!string.IsNullOrEmpty(Pattern) && !string.IsNullOrEmpty(Text) && Regex.IsMatch(Text, Pattern))
        {
            Text = Regex.Replace(Text, Pattern, "");
        }
    }
}
