/*
 * An empty user control with no content or behaviour of its own.
 */
using Avalonia.Controls;

namespace obveLin.ViewModels;

public class SkipItemView : UserControl
{
    public SkipItemView()
    {
    }
}
