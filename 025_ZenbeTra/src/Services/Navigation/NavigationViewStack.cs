/*
 * Keeps one shared list of windows, treats the last entry as the topmost, and lets callers bring a
 * window forward by its position.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace ZenbeTra.Services.Navigation;

/// <summary>
/// 窗口栈(单例).
/// </summary>
public class NavigationViewStack : List<Window>
{
    public static NavigationViewStack Current { get; } = new();

    /// <summary>
    /// 最上层的视图.
    /// </summary>
    public static Window TopWindow => Current.LastOrDefault()!;

    /// <summary>
    /// 应用程序主窗口.
    /// </summary>
    public static Window MainWindow => (Avalonia.Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow!;

    private NavigationViewStack()
    {
    }

    /// <summary>
    /// 抢夺窗口焦点.
    /// </summary>
    /// <param name="index">窗口所在位置,默认抢当前窗口.</param>
    public static void Focus(int index = -1)
    {
        if (index == -1)
        {
            // The default -1 selects the last window; on an empty stack this yields -1, which the
            // range check below rejects.
            index = Current.Count - 1;
        }

        // Any other out-of-range index, negative or too large, is ignored silently.
        if (index < 0 || index >= Current.Count)
        {
            return;
        }

        Window window = Current[index];

        if (!window.IsActive)
        {
            window.Activate();
        }
    }
}
