using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace QuataVik.Views;

/// <summary>
/// Layer over the daemon content that shows one view at a time on a dimmed background.
/// </summary>
public sealed class InternalOverlayHost : Panel
{
    private readonly Border _card;

    public InternalOverlayHost()
    {
        Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));
        IsVisible = false;
        _card = new Border
        {
            Background = Brushes.White,
            CornerRadius = new Avalonia.CornerRadius(6),
            Padding = new Avalonia.Thickness(16),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Children.Add(_card);
    }

    public void Show(Control view, double? maxHeight = null)
    {
        _card.Child = view;
        _card.MaxHeight = maxHeight ?? double.PositiveInfinity;
        IsVisible = true;
    }

    public void Close()
    {
        _card.Child = null;
        IsVisible = false;
    }
}
