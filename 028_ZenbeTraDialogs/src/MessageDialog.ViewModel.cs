/*
 * View models for message dialogs: a plain variant and a loading variant whose Progress is fed
 * from an optional observable. Both hold a MessageType, a main message and an optional secondary
 * message. Both expose isVisible so the view can hide the secondary text when it is absent. The
 * [Reactive] properties raise change notifications when set, so a bound view follows updates such
 * as progress ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;
namespace ZenbeTra.Dialogs;

internal class MessageDialogLoadingViewModel : DialogViewModel
{
    /// <summary>
    /// Holds the progress subscription, assigned only by the second constructor; it stays null when
    /// no observable is passed.
    /// </summary>
    IDisposable? onProgressDisposable;

    [Reactive]
    public MessageType MessageType { get; set; }

    [Reactive]
    public double Progress { get; set; }

    [Reactive]
    public string? Message { get; set; }

    [Reactive]
    public string? MessageSecondary { get; set; }

    [Reactive]
    public TypesProgress TypesProgress { get; set; }

    /// <summary>
    /// Computed on every read by counting the characters of MessageSecondary: null or "" gives
    /// false, while "x" gives true.
    /// </summary>
    public bool isVisible
    {
        get 
        {
            if (MessageSecondary is null) return false;
            return MessageSecondary.Count() > 0;
        }
    }

    public MessageDialogLoadingViewModel(
        WindowLevel level, 
        MessageType type, 
        string title, 
        string? message, 
        IEnumerable<DialogOption>? options, 
        string? messageSecondary = null) : base(level, title, options)
    {
        MessageType = type;
        Message = message;
        MessageSecondary = messageSecondary;
    }

    /// <summary>
    /// Loading variant: it passes no dialog options to the base and instead takes TypesProgress and
    /// an optional progress stream.
    /// </summary>
    public MessageDialogLoadingViewModel(
        WindowLevel level, 
        MessageType type, 
        string title, 
        string message, 
        string? messageSecondary = null,
        TypesProgress typesProgress = default,
        IObservable<double>? onProgress = null) : base(level, title)
    {
        Title = title;
        MessageType = type;
        Message = message;
        MessageSecondary = messageSecondary;
        TypesProgress = typesProgress;

        onProgressDisposable?.Dispose();
        onProgressDisposable = onProgress?.Subscribe(
            progress =>
            {
                // Converts a fraction to a percentage: an emitted 0.25 sets Progress to 25.
                Progress = progress * 100;
            });
    }
}

internal class MessageDialogViewModel : DialogViewModel
{
    [Reactive]
    public MessageType MessageType { get; set; }

    [Reactive]
    public string? Message { get; set; }

    [Reactive]
    public string? MessageSecondary { get; set; }

    /// <summary>
    /// Same rule as the loading variant: false for null or an empty string, true once the secondary
    /// text has at least one character.
    /// </summary>
    public bool isVisible
    {
        get
        {
            if (MessageSecondary is null)
                return false;

            return MessageSecondary.Count() > 0;
        }
    }

    public MessageDialogViewModel(
        WindowLevel level, 
        MessageType type, 
        string title, 
        string? message, 
        IEnumerable<DialogOption>? options, 
        string? messageSecondary = null) : base(level, title, options)
    {
        MessageType = type;
        Message = message;
        MessageSecondary = messageSecondary;
    }
}
