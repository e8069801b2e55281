/*
 * An Avalonia user control whose constructor only builds its markup-defined content.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using NLog;
using NLog.Targets;
using SkiaSharp;
using QuataVik.Models;

namespace QuataVik.Views;

public partial class LogControl : UserControl
{
    public LogControl()
    {
        InitializeComponent();
    }
}
