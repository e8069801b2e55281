using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Dialogs.Message;

/// <summary>
/// A message dialog laid out for a wide text (the "Horizontal" style class); same behaviour.
/// </summary>
public class MessageDialogHorizontal : MessageDialog
{
    public MessageDialogHorizontal(WindowLevel level, MessageType type, string title, string message,
        IEnumerable<DialogOption> options, string messageSecondary = null)
        : base(level, type, title, message, options, messageSecondary)
    {
        Classes.Add("Horizontal");
        SizeToContent = SizeToContent.WidthAndHeight;
    }
}

/// <summary>
/// A message with a busy bar and no buttons; the caller closes it when the work ends.
/// </summary>
public class MessageDialogLoading : MessageDialog
{
    public MessageDialogLoading(WindowLevel level, MessageType type, string title, string message, string messageSecondary = null)
    {
        DataContext = new MessageDialogLoadingViewModel(level, type, title, message, messageSecondary);
        MessageDialogContent = new ProgressBar { IsIndeterminate = true, Margin = new Avalonia.Thickness(0, 4) };
    }
}

/// <summary>
/// A message with a progress bar: indeterminate, or following onProgress (fractions 0 to 1).
/// Speed (ms a step) and Length (steps) shape the indeterminate animation.
/// </summary>
public class MessageDialogProcessingProgress : MessageDialog
{
    public int Speed { get; set; }

    public int Length { get; set; }

    public MessageDialogProcessingProgress(WindowLevel level, MessageType type, string title, string message,
        string messageSecondary, TypesProgress typesProgress, IObservable<double> onProgress)
    {
        DataContext = new MessageDialogLoadingViewModel(level, type, title, message, messageSecondary, typesProgress, onProgress);
        MessageDialogContent = new ProgressBar
        {
            IsIndeterminate = typesProgress == TypesProgress.Indeterminate,
            Minimum = 0,
            Maximum = 100,
            Margin = new Avalonia.Thickness(0, 4),
            [!Avalonia.Controls.Primitives.RangeBase.ValueProperty] = new Binding(nameof(MessageDialogLoadingViewModel.Progress))
        };
    }
}
