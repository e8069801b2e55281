/*
 * Message window for entering a container name; when it opens, it moves the caret past any
 * existing text in the ContainerNameInput box and gives that box keyboard focus.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Diagnostics.CodeAnalysis;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.ContainerName.View;

[PreviewableWindow]
public partial class InputContainerName : BaseMessageWindow
{
    public InputContainerName() { InitializeComponent(); }

    protected override void OnOpened(EventArgs e)
    {
        var input = this.FindControl<TextBox>("ContainerNameInput");

        // The empty check keeps Length from being read on null text; for "abc" the caret goes to
        // index 3.
        if (!string.IsNullOrEmpty(input.Text))
        {
            input.CaretIndex = input.Text.Length;
        }
        input.Focus();
    }

}
