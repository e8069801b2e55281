using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Input;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Helpers;

namespace ZenbeTra.CustomWindow
{
    /// <summary>
    /// Where a dialog belongs: over the main app window, or as a window of its own.
    /// </summary>
    public enum WindowLevel
    {
        Normal,
        AppWindow
    }

    /// <summary>
    /// How a loading dialog shows progress.
    /// </summary>
    public enum TypesProgress
    {
        Indeterminate,
        Determinate
    }

    /// <summary>
    /// A button of a dialog. Caption is the text, or "uri|image|text" when IsImage is set. Command
    /// runs on click (or HotKey); setting Cancel on its argument keeps the dialog open.
    /// </summary>
    public class DialogOption
    {
        public string Caption { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsImage { get; set; }

        public KeyGesture HotKey { get; set; }

        public Action<CancelEventArgs> Command { get; set; }

        public Func<CancelEventArgs, Task> AsyncCommand { get; set; }
    }

    /// <summary>
    /// View model of a dialog window: its level, title and options.
    /// </summary>
    public class DialogViewModel : ReactiveValidationObject
    {
        [Reactive] public WindowLevel Level { get; set; }

        [Reactive] public string Title { get; set; }

        [Reactive] public IEnumerable<DialogOption> Options { get; set; }

        public DialogViewModel(WindowLevel level, string title, IEnumerable<DialogOption> options = null)
        {
            Level = level;
            Title = title;
            Options = options ?? Array.Empty<DialogOption>();
        }

        /// <summary>
        /// Runs the option's Command, then its AsyncCommand unless Command cancelled.
        /// </summary>
        public virtual async Task ExecuteAction(CancelEventArgs args, DialogOption option)
        {
            option.Command?.Invoke(args);

            if (!args.Cancel && option.AsyncCommand is not null)
                await option.AsyncCommand(args);
        }
    }
}
