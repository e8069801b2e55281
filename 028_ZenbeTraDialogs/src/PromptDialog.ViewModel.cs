/*
 * A text-prompt dialog model built on the message dialog. It holds the entered Value together with
 * watermark, length and pattern settings, plus a set of validation rules. The rules are registered
 * with ReactiveUI.Validation lazily, when the first prompt option executes. Executing a
 * PromptDialogOption can set Cancel when validation fails, and otherwise runs the option's
 * synchronous and then asynchronous callback with the current Value.
 */
using Avalonia.Controls;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Helpers;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ZenbeTra.Dialogs;
/// <summary>
/// When Validate is set, pressing this option requires the validation context to be valid before
/// its callbacks receive the current value.
/// </summary>
public class PromptDialogOption<T> : DialogOption
{
    public bool Validate { get; set; }

    public Action<CancelEventArgs, T>? Command { get; set; }

    public Func<CancelEventArgs, T, Task>? AsyncCommand { get; set; }
}
public class PromptDialogValidationRule<T>
{
    public Func<T, bool> Rule { get; set; }

    public string Message { get; set; }
}
internal class PromptDialogViewModel<T> : MessageDialogViewModel
{
    private IEnumerable<PromptDialogValidationRule<T>>? _validations;
    /// <summary>
    /// Guards SubscribeValidation so the rules are added to the validation context once, however
    /// many options are executed.
    /// </summary>
    private bool isSubscribe;

    [Reactive]
    public bool IsValid { get; set; }

    [Reactive]
    public string? Watermark { get; set; } = null!;

    [Reactive]
    public int MaxLength { get; set; }

    [Reactive]
    public T Value { get; set; } = default!;

    [Reactive]
    public string Pattern { get; set; } = null!;

    public PromptDialogViewModel(
        WindowLevel level,
        MessageType type,
        string title,
        string message,
        string watermark,
        T value,
        IEnumerable<PromptDialogValidationRule<T>> validations,
        IEnumerable<PromptDialogOption<T>> options,
        string? messageSecondary = null,
        int maxLength = int.MaxValue,
        string? pattern = null) : base(level, type, title, message, options, pattern)
    {
        MaxLength = maxLength;
        Watermark = watermark;
        Value = value;
        MessageSecondary = messageSecondary;
        _validations = validations;
        Pattern = pattern;
    }

    private void SubscribeValidation()
    {
        if (isSubscribe)
        {
            return;
        }

        isSubscribe = true;

        foreach (var validation in _validations ?? Enumerable.Empty<PromptDialogValidationRule<T>>())
        {
            // Each rule becomes a validation rule on Value that reports Message while Rule returns
            // false.
            this.ValidationRule(o => o.Value, validation.Rule, validation.Message);
        }
    }

    public override async Task ExecuteAction(CancelEventArgs args, DialogOption option)
    {
        if (option is PromptDialogOption<T> promptOption)
        {
            SubscribeValidation();

            // A failed check sets Cancel and returns before either callback runs.
            if (promptOption.Validate && !ValidationContext.IsValid)
            {
                args.Cancel = true;

                return;
            }

            // Both callbacks re-check Cancel, so a synchronous Command that sets it prevents the
            // AsyncCommand from running.
            if (args.Cancel == false && promptOption.Command is not null)
            {
                promptOption.Command(args, Value);
            }

            if (args.Cancel == false && promptOption.AsyncCommand is not null)
            {
                await promptOption.AsyncCommand(args, Value);
            }
        }

        else
        {
            // Options that are not prompt options skip validation entirely and use the base
            // behaviour.
            await base.ExecuteAction(args, option);
        }
    }
}
