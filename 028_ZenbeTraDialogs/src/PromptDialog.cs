/*
 * On opening, prompt dialogs move focus to the control named Prompt if it exists; when that
 * control is a TextBox, its existing text is also selected.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI.Validation.Helpers;

namespace ZenbeTra.Dialogs;

public abstract class PromptDialog : MessageDialog
{
    protected override void ApplyInitialFocus()
    {
        var prompt = this.FindControl<Control>("Prompt");

        if (prompt is not null)
        {
            prompt.Focus();

            if (prompt is TextBox textBox)
            {
                textBox.SelectAll();
            }
        }
    }
}
