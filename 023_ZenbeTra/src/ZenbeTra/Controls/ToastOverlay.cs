using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using ZenbeTra.Core;
using ZenbeTra.Services.Toast;

namespace ZenbeTra.Controls;

/// <summary>
/// The toast layer over the video grid (GridOverlay spans it over all tiles): while attached it
/// receives the toasts of the toast service and shows each one for its display time.
/// </summary>
public class ToastOverlay : StackPanel, IToastReceiver
{
    public ToastOverlay()
    {
        HorizontalAlignment = HorizontalAlignment.Right;
        VerticalAlignment = VerticalAlignment.Bottom;
        IsHitTestVisible = false;
    }

    protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        DependencyManager.GetService<IToastService>()?.Register(this);
    }

    protected override void OnDetachedFromVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
    {
        DependencyManager.GetService<IToastService>()?.Unregister(this);
        base.OnDetachedFromVisualTree(e);
    }

    public void Show(ZenbeTra.Models.Toast toast)
    {
        Dispatcher.UIThread.Post(() =>
        {
            var text = string.IsNullOrEmpty(toast.SecondaryMessage) ? toast.Message : $"{toast.Message}\n{toast.SecondaryMessage}";
            var item = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(204, 0, 0, 0)),
                Padding = new Avalonia.Thickness(8),
                Margin = new Avalonia.Thickness(4),
                Child = new TextBlock { Text = text, Foreground = Brushes.White }
            };
            Children.Add(item);
            DispatcherTimer.RunOnce(() => Children.Remove(item), toast.DisplayTime > TimeSpan.Zero ? toast.DisplayTime : TimeSpan.FromSeconds(5));
        });
    }
}
