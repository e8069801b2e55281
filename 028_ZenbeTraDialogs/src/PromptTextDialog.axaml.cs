/*
 * Text form of the prompt dialog, with a TextBoxRegex as its input. The full constructor chains to
 * the parameterless one so the XAML loads first, then sets a view model typed over string as
 * DataContext.
 */
using System.Collections.Generic;
using ZenbeTra.CustomWindow;
using ZenbeTra.Dialogs.Prompt;
using ZenbeTra.Models.Enums;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZenbeTra.Dialogs
{
    public class PromptTextDialog : PromptDialog
    {
        internal TextBoxRegex Prompt;

        public PromptTextDialog() : base()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// maxLength and pattern are used only by the view model here. Their defaults are
        /// int.MaxValue and null.
        /// </summary>
        public PromptTextDialog(WindowLevel level, MessageType type, string title, string message, string watermark,
            string value, IEnumerable<PromptDialogValidationRule<string>> validations,
            IEnumerable<PromptDialogOption<string>> options, string? messageSecondary = null,
            int maxLength = int.MaxValue, string? pattern = null)
                : this() => this.DataContext = new PromptDialogViewModel<string>(level, type, title, message,
                    watermark, value, validations, options, messageSecondary, maxLength, pattern);

        /// <summary>
        /// With loadXaml false, only the named lookup runs. The field is null when the name scope
        /// or the "Prompt" element is missing.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);

            this.Prompt = this.FindNameScope()?.Find<TextBoxRegex>("Prompt");
        }
    }
}
