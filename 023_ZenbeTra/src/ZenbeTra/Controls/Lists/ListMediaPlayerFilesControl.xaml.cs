/*
 * Exposes styled properties for the expanded state, the listed items, the selected index and
 * several commands, so a template and view model can bind to them. When a template is applied, the
 * control looks up its ListBox part and routes that list's double taps to DoubleTappedCommand,
 * passing the selected item. A pointer release that reaches the control moves keyboard focus to
 * it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

using ReactiveUI;

using ZenbeTra.Logging;

using System.Collections.Generic;
using System.Reactive;
using System.Windows.Input;

namespace ZenbeTra.Controls.Lists
{
    public class ListMediaPlayerFilesControl : TemplatedControl
    {
        /// <summary>
        /// Defaults to false until it is bound or set.
        /// </summary>
        public static readonly StyledProperty<bool> IsExpandedProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, bool>(
                nameof(IsExpanded), false);

        public bool IsExpanded
        {
            get { return GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public static readonly StyledProperty<IEnumerable<object>> ItemsSourceProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, IEnumerable<object>>(
                nameof(ItemsSource));

        public IEnumerable<object> ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to -1, the Avalonia value for no selected item.
        /// </summary>
        public static readonly StyledProperty<int> SelectedIndexProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, int>(
                nameof(SelectedIndex), -1);

        public int SelectedIndex
        {
            get { return GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// The code here never executes this command or the two below it; they are only held so
        /// that bindings can reach them.
        /// </summary>
        public static readonly StyledProperty<ReactiveCommand<string, Unit>> OpenFileCommandProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, ReactiveCommand<string, Unit>>(
                nameof(OpenFileCommand));

        public ReactiveCommand<string, Unit> OpenFileCommand
        {
            get { return GetValue(OpenFileCommandProperty); }
            set { SetValue(OpenFileCommandProperty, value); }
        }

        public static readonly StyledProperty<ReactiveCommand<Unit, Unit>> RemoveAllFilesCommandProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, ReactiveCommand<Unit, Unit>>(
                nameof(RemoveAllFilesCommand));

        public ReactiveCommand<Unit, Unit> RemoveAllFilesCommand
        {
            get { return GetValue(RemoveAllFilesCommandProperty); }
            set { SetValue(RemoveAllFilesCommandProperty, value); }
        }

        public static readonly StyledProperty<ReactiveCommand<Unit, Unit>> ExpanderCommandProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, ReactiveCommand<Unit, Unit>>(
                nameof(ExpanderCommand));

        public ReactiveCommand<Unit, Unit> ExpanderCommand
        {
            get { return GetValue(ExpanderCommandProperty); }
            set { SetValue(ExpanderCommandProperty, value); }
        }

        /// <summary>
        /// Runs with the selected file when the list is double tapped (it opens the file).
        /// </summary>
        public static readonly StyledProperty<ICommand> DoubleTappedCommandProperty =
            AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(
                nameof(DoubleTappedCommand));

        public ICommand DoubleTappedCommand
        {
            get { return GetValue(DoubleTappedCommandProperty); }
            set { SetValue(DoubleTappedCommandProperty, value); }
        }

        /// <summary>
        /// Holds the ListBox part found in the current template, so its handler can be detached
        /// when the template is applied again.
        /// </summary>
        private ListBox _listBox;

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // Detaching from the previous part before the lookup stops an old ListBox from still
            // firing the command after re-templating, and prevents a second subscription on the
            // same list.
            if (_listBox is not null)
                _listBox.DoubleTapped -= ListBoxDoubleTapped;
            // Find returns null when the template has no part with this name; double taps then go
            // unhandled.
            _listBox = e.NameScope.Find<ListBox>("Part_ListBox");
            if (_listBox is not null)
                _listBox.DoubleTapped += ListBoxDoubleTapped;
            base.OnApplyTemplate(e);
        }

        /// <summary>
        /// Only attached while _listBox is non-null, so the field is read directly instead of the
        /// sender.
        /// </summary>
        private void ListBoxDoubleTapped(object sender, TappedEventArgs e)
        {
            // A double tap on empty space, or with no file selected, opens nothing.
            if (_listBox.SelectedItem != null)
                DoubleTappedCommand?.Execute(_listBox.SelectedItem);
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            // The base handler runs first, then focus is taken for keyboard input.
            base.OnPointerReleased(e);
            Focus();
        }
    }
}
