/*
 * Gives keyboard focus to the attached control as soon as it enters the visual tree.
 */
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace obveLin.Util;

public class FocusOnAttachedBehaviour : Behavior<Control>
{
    protected override void OnAttachedToVisualTree()
    {
        base.OnAttachedToVisualTree();
        if (AssociatedObject == null) return;
        AssociatedObject.Focus();
    }
}
