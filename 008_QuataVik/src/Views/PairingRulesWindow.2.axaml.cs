/*
 * Binds the window to a PairingRulesViewModel: once that is the data context, the view model gets
 * a callback that closes the window with a result, and a pointer press anywhere except on a button
 * clears the selected rule. When the window opens, the RulesH items control takes focus.
 */
namespace QuataVik.Views;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.VisualTree;
using ViewModels;

public partial class PairingRulesWindow : Window
{
    static readonly IBrush RuleHighlightBrush = new SolidColorBrush(Color.FromUInt32(0xFFFFB3A7));

    public PairingRulesWindow()
    {
        AvaloniaXamlLoader.Load(this);
        DataContextChanged += (_, _) =>
        {
            if (this.DataContext is not PairingRulesViewModel vm)
                return;
            // The value handed to this callback becomes the window's close result, and any
            // exception from closing is swallowed.
            vm.CloseAction = d =>
            {
                try
                {
                    this.Close(d);
                }
                catch
                {
                    /* ignore */
                }
            };

            var root = this;
            root.PointerPressed += this.OnRowPointerPressed!;
        };
        this.Opened += (_, _) => (this.FindControl<ItemsControl>("RulesH"))?.Focus();
    }

    static IDataTemplate CreateSelectorDraftTemplate() =>
        new FuncDataTemplate<PairingSelectorDraft>((_, _) => BuildSelectorDraftView());

    void OnRowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (this.DataContext is not PairingRulesViewModel vm)
            return;
        if (e.Source is not Visual src)
            return;
        // Presses on a button, or on anything inside one, leave the selection as it is.
        if (WindowHitContains<Button>(src))
            return;
        vm.SelectedRule = null;
    }

    /// <summary>
    /// Walks up the visual parents from src and returns true if src or any ancestor is a T, or
    /// false once the chain ends.
    /// </summary>
    static bool WindowHitContains<T>(Visual? src) where T : Visual =>
        src is not null && (src is T || WindowHitContains<T>(src.GetVisualParent() as Visual));
}
