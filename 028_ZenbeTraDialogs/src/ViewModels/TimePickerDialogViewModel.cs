/*
 * View model for a dialog that holds a value of type T, such as a selected time, together with a
 * minimum, and runs option commands against that value. Prompt options are gated on validation;
 * any other option is handled by the base dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Extensions;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using ZenbeTra.CustomWindow;
using ZenbeTra.Dialogs.Prompt;

namespace ZenbeTra.Dialogs.ViewModels;

internal partial class TimePickerDialogViewModel<T> : MessageDialogViewModel
{
    private IEnumerable<PromptDialogValidationRule<T>>? _validations;
    private bool _isSubscribe;

    /// <summary>
    /// Current value passed to the option commands; it starts as selectedTime.
    /// </summary>
    [Reactive]
    private T Value { get; set; }

    [Reactive]
    private T MinValue { get; set; }

    [Reactive]
    private string? Error { get; set; }

    public TimePickerDialogViewModel(
        CustomWindow.WindowLevel level,
        Models.Enums.MessageType type,
        string? title,
        string? message,
        IEnumerable<PromptDialogValidationRule<T>>? validations,
        IEnumerable<DialogOption> options,
        string? messageSecondary = null,
        T selectedTime = default!,
        T minTime = default!)
        : base(level, type, title, message, options, messageSecondary)
    {
        Level = level;
        MessageType = type;
        Title = title;
        Message = message;
        Options = options;
        MessageSecondary = messageSecondary;
        Value = selectedTime;
        MinValue = minTime;
        _validations = validations;
    }

    /// <inheritdoc />
    public override async Task ExecuteAction(CancelEventArgs args, DialogOption option)
    {
        if (option is PromptDialogOption<T> promptOption)
        {
            SubscribeValidation();

            // Only options with Validate set are blocked by failed validation; cancelling keeps
            // both commands from running.
            if (promptOption.Validate && !ValidationContext.IsValid)
            {
                args.Cancel = true;
            }

            if (!args.Cancel)
            {
                // The synchronous command runs first and may set args.Cancel, which then stops the
                // asynchronous command.
                promptOption.Command?.Invoke(args, Value);
            }

            if (!args.Cancel)
            {
                if (promptOption.AsyncCommand is not null)
                {
                    await promptOption.AsyncCommand.Invoke(args, Value);
                }
            }
        }
        else
        {
            // Options that are not prompt options follow the base dialog behavior.
            await base.ExecuteAction(args, option);
        }
    }
}
