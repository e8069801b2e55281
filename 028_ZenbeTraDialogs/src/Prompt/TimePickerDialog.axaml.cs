/*
 * Shows a time-picking prompt: the markup loads first, then a view model carrying the texts,
 * validation rules, options, selected time and minimum time becomes the data context.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ZenbeTra.CustomWindow;
using ZenbeTra.Dialogs.ViewModels;
using ZenbeTra.Models.Enums;
using System;

namespace ZenbeTra.Dialogs.Prompt
{
    public class TimePickerDialog : MessageDialog
    {
        internal CustomTimePicker TimePicker;
        public TimePickerDialog()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public TimePickerDialog(WindowLevel level, MessageType type, string title, string message, PromptDialogValidationRule<TimeSpan>[] promptDialogValidationRules, PromptDialogOption<TimeSpan>[] options, string messageSecondary, TimeSpan selectedTime, TimeSpan minTime) : this()
        {
            // Runs after this() has loaded the markup.
            DataContext = new TimePickerDialogViewModel<TimeSpan>(level, type, title, message, promptDialogValidationRules, options, messageSecondary, selectedTime, minTime);
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            TimePicker = this.FindNameScope()?.Find<CustomTimePicker>("TimePicker");
        }
    }
}
