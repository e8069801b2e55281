using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace ZenbeTra.Controls.Drawing;

/// <summary>
/// A tile's drop target: what a <see cref="DragPanel"/> drags and lets go over the tile goes to
/// <see cref="ItemDroppedCommand"/>. The panel lies under the tile's other layers, so it takes the
/// drops of its parent (which it lets accept drops) rather than only its own.
/// </summary>
public class DropPanel : Panel
{
    public ICommand ItemDroppedCommand { get; set; }

    private Control _host;

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        _host = Parent as Control ?? this;
        DragDrop.SetAllowDrop(_host, true);
        _host.AddHandler(DragDrop.DropEvent, OnDrop);
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _host?.RemoveHandler(DragDrop.DropEvent, OnDrop);
        _host = null;
        base.OnDetachedFromVisualTree(e);
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        var data = e.Data.Get(DragPanel.DataFormat);
        if (data != null && ItemDroppedCommand?.CanExecute(data) == true)
        {
            ItemDroppedCommand.Execute(data);
            e.Handled = true;
        }
    }
}
