/*
 * Templated control that exposes a header and a body text as direct properties for its template to
 * bind to; each setter stores the value and raises a change notification through SetAndRaise.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace ZenbeTra.Controls;

public class GuidedTutorialPanel : TemplatedControl
{
    public static readonly DirectProperty<GuidedTutorialPanel, string> HeaderProperty =
       AvaloniaProperty.RegisterDirect<GuidedTutorialPanel, string>(
           nameof(Header), o => o.Header, (o, v) => o.Header = v);

    public static readonly DirectProperty<GuidedTutorialPanel, string> TextProperty =
       AvaloniaProperty.RegisterDirect<GuidedTutorialPanel, string>(
           nameof(Text), o => o.Text, (o, v) => o.Text = v);

    private string _header;
    private string _text;

    public string Header
    {
        get => _header;
        set => SetAndRaise(HeaderProperty, ref _header, value);
    }

    public string Text
    {
        get => _text;
        set => SetAndRaise(TextProperty, ref _text, value);
    }
}
