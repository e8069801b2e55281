using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Dialogs.Devices.ConnectionStatus
{
    /// <summary>
    /// A message with a list of lines under it.
    /// </summary>
    public class ListDialog : MessageDialog
    {
        public ListDialog(WindowLevel level, MessageType type, string title, string message,
            IEnumerable<string> items, IEnumerable<DialogOption> options, string messageSecondary = null)
            : base(level, type, title, message, options, messageSecondary)
        {
            MessageDialogContent = new ItemsControl { ItemsSource = items.ToList() };
        }
    }
}

namespace ZenbeTra.Dialogs
{
    /// <summary>
    /// A confirmation that lists the devices (by name and serial) or channels it is about.
    /// </summary>
    public class DevicesMessageDialog : MessageDialog
    {
        public DevicesMessageDialog(WindowLevel level, MessageType type, string title, string message,
            IEnumerable<Device> devices, IEnumerable<DialogOption> options, string messageSecondary = null)
            : base(level, type, title, message, options, messageSecondary)
        {
            MessageDialogContent = new ItemsControl { ItemsSource = devices.Select(d => d.ToString()).ToList() };
        }

        public DevicesMessageDialog(WindowLevel level, MessageType type, string title, string message,
            IEnumerable<Channel> channels, IEnumerable<DialogOption> options, string messageSecondary = null)
            : base(level, type, title, message, options, messageSecondary)
        {
            MessageDialogContent = new ItemsControl { ItemsSource = channels.Select(c => $"{c.Device?.Name} | {c.Name}").ToList() };
        }
    }
}
