/*
 * Plain mutable data holder for an alert, carrying its own identifier plus level, type, title,
 * message and close label.
 */
using System;

using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Dialogs;

public class DialogAlert
{
    /// <summary>
    /// Each instance starts with a new random identifier, which callers can still overwrite through
    /// the setter.
    /// </summary>
    public Guid Guid { get; set; } = Guid.NewGuid();
    public WindowLevel Level { get; set; }

    public MessageType Type { get; set; }

    public string Title { get; set; }

    public string Message { get; set; }

    public string CloseLabel { get; set; }

}
