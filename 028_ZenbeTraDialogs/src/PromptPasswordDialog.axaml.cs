/*
 * Password form of the prompt dialog. The parameterless constructor loads the XAML markup, and the
 * full constructor then sets a view model typed over CryptoString as DataContext. The value,
 * validation rules and options therefore all share that type.
 */
using System.Collections.Generic;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;
using ZenbeTra.Cryptography;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZenbeTra.Dialogs
{
    public class PromptPasswordDialog : PromptDialog
    {
        internal TextBox Prompt;

        public PromptPasswordDialog() : base()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public PromptPasswordDialog(WindowLevel level, MessageType type, string title, string message,
            string watermark, CryptoString value, IEnumerable<PromptDialogValidationRule<CryptoString>> validations,
            IEnumerable<PromptDialogOption<CryptoString>> options, string? messageSecondary = null) : this()
            => this.DataContext = new PromptDialogViewModel<CryptoString>(level, type, title, message, watermark,
                value, validations, options, messageSecondary);

        /// <summary>
        /// Loads the markup only when asked, then looks up the TextBox named "Prompt". The field is
        /// null if there is no name scope or no match.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);

            this.Prompt = this.FindNameScope()?.Find<TextBox>("Prompt");
        }
    }
}
