using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Dialogs;

/// <summary>
/// The message dialog window: title, message, secondary message, the content a subclass puts in
/// MessageDialogContent (a prompt, a picker) and a button per DialogOption. A button runs its
/// option through the view model and closes the window unless the option cancelled. The layout is
/// built here, so subclasses' XAML only sets MessageDialogContent and sizes.
/// </summary>
public class MessageDialog : Window
{
    public static readonly StyledProperty<object> MessageDialogContentProperty =
        AvaloniaProperty.Register<MessageDialog, object>(nameof(MessageDialogContent));

    public static readonly StyledProperty<bool> ShowCloseButtonProperty =
        AvaloniaProperty.Register<MessageDialog, bool>(nameof(ShowCloseButton));

    public static readonly StyledProperty<string> ContentCloseButtonProperty =
        AvaloniaProperty.Register<MessageDialog, string>(nameof(ContentCloseButton), "\u2715");

    public object MessageDialogContent
    {
        get => GetValue(MessageDialogContentProperty);
        set => SetValue(MessageDialogContentProperty, value);
    }

    /// <summary>Shows a button that closes the dialog without running any option.</summary>
    public bool ShowCloseButton
    {
        get => GetValue(ShowCloseButtonProperty);
        set => SetValue(ShowCloseButtonProperty, value);
    }

    /// <summary>Caption of the close button (a cross by default).</summary>
    public string ContentCloseButton
    {
        get => GetValue(ContentCloseButtonProperty);
        set => SetValue(ContentCloseButtonProperty, value);
    }

    public MessageDialog()
    {
        SizeToContent = SizeToContent.Height;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        this.Bind(TitleProperty, new Binding(nameof(DialogViewModel.Title)));

        var buttons = new ItemsControl
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            ItemsPanel = new FuncTemplate<Panel>(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 }),
            ItemTemplate = new FuncDataTemplate<DialogOption>((option, _) =>
            {
                var button = new Button { Content = option?.Caption, MinWidth = 80 };
                if (option?.IsPrimary == true)
                    button.Classes.Add("Primary");
                button.Click += async (_, _) => await Execute(option);
                return button;
            })
        };
        buttons.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(DialogViewModel.Options)));

        var close = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            [!ContentProperty] = this[!ContentCloseButtonProperty],
            [!IsVisibleProperty] = this[!ShowCloseButtonProperty]
        };
        close.Click += (_, _) => Close();
        DockPanel.SetDock(close, Dock.Right);

        Content = new StackPanel
        {
            Margin = new Thickness(16),
            Spacing = 12,
            Children =
            {
                new DockPanel
                {
                    Children =
                    {
                        close,
                        new TextBlock { FontSize = 16, FontWeight = FontWeight.SemiBold, [!TextBlock.TextProperty] = new Binding(nameof(DialogViewModel.Title)) }
                    }
                },
                new TextBlock { TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = new Binding(nameof(MessageDialogViewModel.Message)) },
                new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    [!TextBlock.TextProperty] = new Binding(nameof(MessageDialogViewModel.MessageSecondary)),
                    [!IsVisibleProperty] = new Binding(nameof(MessageDialogViewModel.isVisible))
                },
                new ContentControl { [!ContentControl.ContentProperty] = this[!MessageDialogContentProperty] },
                buttons
            }
        };

        // Tunnel, so a hot key (Enter, Escape) works while the prompt's text box has the focus.
        AddHandler(KeyDownEvent, OnKeyDown, Avalonia.Interactivity.RoutingStrategies.Tunnel);
        Opened += (_, _) => ApplyInitialFocus();
    }

    public MessageDialog(WindowLevel level, MessageType type, string title, string message,
        System.Collections.Generic.IEnumerable<DialogOption> options = null, string messageSecondary = null) : this()
    {
        DataContext = new MessageDialogViewModel(level, type, title, message, options, messageSecondary);
    }

    /// <summary>Runs the option and closes the dialog unless it cancelled.</summary>
    public async Task Execute(DialogOption option)
    {
        if (DataContext is not DialogViewModel viewModel || option is null)
            return;

        var args = new CancelEventArgs();
        await viewModel.ExecuteAction(args, option);

        if (!args.Cancel)
            Close();
    }

    /// <summary>Focus when the window opens; the prompts focus their input.</summary>
    protected virtual void ApplyInitialFocus()
    {
    }

    private async void OnKeyDown(object sender, KeyEventArgs e)
    {
        var option = (DataContext as DialogViewModel)?.Options?.FirstOrDefault(o => o.HotKey?.Matches(e) == true);
        if (option is null)
            return;

        e.Handled = true;
        await Execute(option);
    }
}
