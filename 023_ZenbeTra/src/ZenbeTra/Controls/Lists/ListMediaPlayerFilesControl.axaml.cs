/*
 * Wraps a ListBox taken from the control template and exposes an item source, a selection and
 * several commands for that template to bind. OnApplyTemplate finds the list box and hooks its
 * double tap, which passes the selected item to DoubleTappedCommand. The constructor builds an
 * expander command that only flips IsExpanded. The other commands are passed through unused by
 * this class.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using ReactiveUI;
using System.Collections;
using System.Windows.Input;

namespace ZenbeTra.Controls.Lists;

public class ListMediaPlayerFilesControl : TemplatedControl
{
    private ListBox _listBox;
    /// <summary>
    /// The control template must give its ListBox exactly this name, or double taps are never
    /// wired.
    /// </summary>
    private const string PartListBox = "Part_ListBox";

    /// <summary>
    /// Nothing in this class links SelectedIndex to the list box, so the template has to bind it.
    /// </summary>
    public static readonly StyledProperty<int> SelectedIndexProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, int>(nameof(SelectedIndex));
    public int SelectedIndex { get => GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

    public static readonly StyledProperty<ICommand> DoubleTappedCommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(DoubleTappedCommand));
    public ICommand DoubleTappedCommand { get => GetValue(DoubleTappedCommandProperty); set => SetValue(DoubleTappedCommandProperty, value); }

    public static readonly StyledProperty<bool> IsExpandedProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, bool>(nameof(IsExpanded));
    public bool IsExpanded { get => GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

    public static readonly StyledProperty<ICommand> ExpanderCommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(ExpanderCommand));
    public ICommand ExpanderCommand { get => GetValue(ExpanderCommandProperty); set => SetValue(ExpanderCommandProperty, value); }

    public static readonly StyledProperty<ICommand> VerifyAuthenticityCommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(VerifyAuthenticityCommand));
    public ICommand VerifyAuthenticityCommand { get => GetValue(VerifyAuthenticityCommandProperty); set => SetValue(VerifyAuthenticityCommandProperty, value); }

    public static readonly StyledProperty<ICommand> RemoveAllFilesCommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(RemoveAllFilesCommand));
    public ICommand RemoveAllFilesCommand { get => GetValue(RemoveAllFilesCommandProperty); set => SetValue(RemoveAllFilesCommandProperty, value); }

    public static readonly StyledProperty<ICommand> ExportMP4CommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(ExportMP4Command));
    public ICommand ExportMP4Command { get => GetValue(ExportMP4CommandProperty); set => SetValue(ExportMP4CommandProperty, value); }

    public static readonly StyledProperty<ICommand> OpenFileCommandProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, ICommand>(nameof(OpenFileCommand));
    public ICommand OpenFileCommand { get => GetValue(OpenFileCommandProperty); set => SetValue(OpenFileCommandProperty, value); }

    public static readonly StyledProperty<IEnumerable> ItemsSourceProperty = AvaloniaProperty.Register<ListMediaPlayerFilesControl, IEnumerable>(nameof(ItemsSource));
    public IEnumerable ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

    public ListMediaPlayerFilesControl()
    {
        // This is a default set as a local value. Assigning or binding ExpanderCommand replaces
        // this toggle.
        ExpanderCommand = ReactiveCommand.Create(ChangeExpander);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        // Find returns null when the template has no part with that name, and the check below
        // allows for that.
        _listBox = e.NameScope.Find<ListBox>(PartListBox);
        if (_listBox is not null)
        {
            _listBox.DoubleTapped += ListBoxDoubleTapped;
        }
        base.OnApplyTemplate(e);
    }

    private void ListBoxDoubleTapped(object sender, TappedEventArgs e)
    {
        // A double tap while nothing is selected is ignored. The command receives the selected
        // item object, not its index.
        if (sender is ListBox listBox && listBox.SelectedItem != null)
        {
            DoubleTappedCommand.Execute(listBox.SelectedItem);
        }
    }

    private void ChangeExpander()
    {
        // Each run inverts the flag, so false becomes true and the next run sets it back to false;
        // a template can bind this to open or close an expander.
        IsExpanded = !IsExpanded;
    }
}
