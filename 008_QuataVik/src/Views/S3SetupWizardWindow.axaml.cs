using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Setup;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class S3SetupWizardWindow : Window
{
    /// <summary>
    /// Null when the parameterless constructor is used; OpenPairing_Click then opens nothing.
    /// </summary>
    private readonly IViewFactory _viewFactory;
    private S3SetupWizardViewModel? _wiredModel;
    private PropojkaSetupStepId? _inputFocusedStep;

    public S3SetupWizardWindow()
    {
        InitializeComponent();
        WireKeyboardAffordances();
    }

    /// <summary>Lets the window create the pairing window through the view factory.</summary>
    public S3SetupWizardWindow(IViewFactory viewFactory, IViewModelFactory? viewModelFactory = null)
    {
        _viewFactory = viewFactory;
        InitializeComponent();
        // The wizard's model, unless the XAML set one.
        DataContext ??= viewModelFactory?.Create<S3SetupWizardViewModel>();
        WireKeyboardAffordances();
    }

    private void WireKeyboardAffordances()
    {
        KeyDown += OnWizardKeyDown;
        DataContextChanged += (_, _) => SubscribeToStepSelection();
        Opened += (_, _) => FocusInlineInputOfCurrentStep();
        SubscribeToStepSelection();
    }

    private async void OnWizardKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            Close();
            return;
        }

        // Ctrl+Enter runs the current step; plain Enter is left to the focused control.
        if (e.Key == Key.Enter && e.KeyModifiers.HasFlag(KeyModifiers.Control)
            && DataContext is S3SetupWizardViewModel wizard)
        {
            e.Handled = true;
            // No token is passed, so a run started here keeps going after Escape closes the
            // window.
            await wizard.RunCurrentStepAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// Keeps the keystroke affordance and the inline-input focus pointed at the live
    /// model; DataContext may be assigned after construction.
    /// </summary>
    private void SubscribeToStepSelection()
    {
        // Returns early when the model is already wired, so it is not subscribed twice when
        // DataContextChanged repeats the same model.
        if (ReferenceEquals(_wiredModel, DataContext))
        {
            return;
        }

        if (_wiredModel != null)
        {
            _wiredModel.PropertyChanged -= OnModelPropertyChanged;
            _wiredModel.PairingSurfaceRequested -= OnPairingSurfaceRequested;
        }

        _wiredModel = DataContext as S3SetupWizardViewModel;
        // A new model starts with no step focused, so its current step takes the caret even if its
        // id matches a step focused on the old model.
        _inputFocusedStep = null;

        if (_wiredModel != null)
        {
            _wiredModel.PropertyChanged += OnModelPropertyChanged;
            // The proof step asks for the pairing window, which this window opens.
            _wiredModel.PairingSurfaceRequested += OnPairingSurfaceRequested;
            FocusInlineInputOfCurrentStep();
        }
    }

    private void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(S3SetupWizardViewModel.CurrentStep))
        {
            FocusInlineInputOfCurrentStep();
        }
    }

    /// <summary>
    /// Puts the caret in the current step's inline input once, so an operator moving
    /// step to step can type without clicking each field. Deferred to Loaded
    /// priority so the step's inline input has been laid out and made visible first.
    /// Guarded by the step id so later updates of the same step do not pull the caret
    /// back into its field.
    /// </summary>
    private void FocusInlineInputOfCurrentStep()
    {
        var step = (DataContext as S3SetupWizardViewModel)?.CurrentStep;
        if (step is null || step.InlineInput == PropojkaSetupInlineInput.None || _inputFocusedStep == step.Id)
        {
            return;
        }

        // The step id is captured here and checked again when the post runs, because the current
        // step may change before Loaded priority is reached.
        Dispatcher.UIThread.Post(() => FocusStepInput(step.Id), DispatcherPriority.Loaded);
    }

    private void FocusStepInput(PropojkaSetupStepId stepId)
    {
        var step = (DataContext as S3SetupWizardViewModel)?.CurrentStep;
        // Drops the deferred focus if the operator moved to another step in the meantime.
        if (step is null || step.Id != stepId)
        {
            return;
        }

        // Only a visible TextBox that belongs to this step's row.
        var input = this.GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault(box => box.IsEffectivelyVisible && box.DataContext is PropojkaSetupStep owner && owner.Id == stepId);
        // The id is not recorded when no visible field is found, so a later notification for the
        // same step can still try to focus it.
        if (input is null)
        {
            return;
        }

        _inputFocusedStep = step.Id;
        input.Focus();
    }

    /// <summary>
    /// Lets the borderless window be dragged by a left-button press anywhere on it.
    /// </summary>
    private void OnWholeWindowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            // Only the left button starts a drag; other buttons pass through to the controls.
            BeginMoveDrag(e);
        }
    }

    /// <summary>
    /// Opens the pairing window as an owned, non-modal window. When the wizard asks for
    /// it, the pairing window starts its dry run on open; closing it after a dry run
    /// with server results confirms the pairing step.
    /// </summary>
    private void OpenPairing_Click(object? sender, RoutedEventArgs e)
    {
        // Does nothing when there is no view factory or it yields no pairing window.
        if (_viewFactory?.Create<PairingRulesWindow>() is not { } pairing)
        {
            return;
        }

        if (DataContext is S3SetupWizardViewModel { AutoRunDryRun: true }
            && pairing.DataContext is PairingRulesViewModel pairingModel)
        {
            // Set before Show so the flag is in place when the pairing window opens.
            pairingModel.AutoRunDryRunOnOpen = true;
        }

        // Reads the pairing model when the window closes, so a dry run done at any point while it
        // was open counts.
        pairing.Closed += (_, _) =>
        {
            if (DataContext is S3SetupWizardViewModel wizard && HasServerDryRun(pairing.DataContext as PairingRulesViewModel))
            {
                wizard.ConfirmPairingDryRun();
            }
        };
        pairing.Show(this);
    }

    private void OnPairingSurfaceRequested(object? sender, EventArgs e) => OpenPairing_Click(sender, new RoutedEventArgs());

    /// <summary>
    /// True once the pairing window holds a row that was sent and came back with a result.
    /// </summary>
    private static bool HasServerDryRun(PairingRulesViewModel? pairing)
        => pairing is not null && pairing.Files.Any(row =>
            !string.Equals(row.Status, "NOT_SENT", StringComparison.Ordinal)
            && !string.Equals(row.Status, "NO_RESULT", StringComparison.Ordinal));

    private void OnCaptionCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
