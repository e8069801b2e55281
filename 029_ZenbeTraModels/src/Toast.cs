using ZenbeTra.Core.Input;
using ZenbeTra.Models.Enums;
using System;
using System.Windows.Input;

namespace ZenbeTra.Models
{
    /// <summary>
    /// Represents the toast object instance.
    /// </summary>
    public class Toast
    {
        /// <summary>
        /// The toast instance type.
        /// </summary>
        public MessageType MessageType { get; set; }
        /// <summary>
        /// The main message.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Optional secondary message.
        /// </summary>
        public string SecondaryMessage { get; set; }
        /// <summary>
        /// Representation of the time this instance was created. Useful for queues.
        /// </summary>
        public DateTime Time { get; set; }
        /// <summary>
        /// The time the instance will be displayed.
        /// </summary>
        public TimeSpan DisplayTime { get; set; }
        /// <summary>
        /// Command bound to the clicking event.
        /// </summary>
        public ICommand Command { get; set; }
        /// <summary>
        /// The action executed with the command.
        /// </summary>
        public Action Action { get; set; }
        /// <summary>
        /// Every toast gets a command that runs Action when clicked, so views can bind without a
        /// null check.
        /// </summary>
        public Toast()
        {
            Command = new Command(ActionInvoke);
        }
        public void ActionInvoke()
        {
            // Toasts without an action can still be clicked and do nothing.
            if (Action != null)
                Action();
        }
    }
    /// <summary>
    /// Adds no members; it exists as a distinct type of its own.
    /// </summary>
    public class ToastInfo : Toast
    {
    }
}
