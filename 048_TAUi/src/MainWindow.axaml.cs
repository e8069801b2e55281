/*
 * Plain window whose content is built from its companion markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TA.Ui;

public partial class MainWindow : Avalonia.Controls.Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
