/*
 * Builds the pairing rules window's selector editor in code rather than markup, as a stack of
 * labelled rows whose controls bind by path strings to the data context the panel inherits.
 * BuildSelectorEditor puts together a selector-kind row, one row per kind-specific input and a
 * framed capture-group section. The Row, Label, BoundTextBox and BoundComboBox helpers set grid
 * columns, visibility bindings and two-way value bindings. A row tied to a boolean path shows only
 * while that property is true, so one panel serves every selector kind. Paths are plain strings,
 * so they are matched against the data context only at runtime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using QuataVik.Dto.Configuration;
using QuataVik.Dto.Pairing;
using QuataVik.Services.Metadata;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Window
{
    /// <summary>
    /// ImmutableSolidColorBrush takes a packed ARGB value; the 0x33 alpha byte of FrameBrush makes
    /// the frame outline translucent, while the other two brushes are opaque.
    /// </summary>
    private static readonly IBrush MutedBrush = new ImmutableSolidColorBrush(0xFF98A2AE);
    private static readonly IBrush FrameBrush = new ImmutableSolidColorBrush(0x33808080);
    private static readonly IBrush ResultBrush = new ImmutableSolidColorBrush(0xFF96E6B8);

    /// <summary>
    /// Returns a new control tree on each call; none of its bindings take effect until the tree
    /// sits under a data context that exposes the named properties.
    /// </summary>
    private static Control BuildSelectorEditor()
    {
        var root = new StackPanel { Spacing = 6 };

        // Selector kind
        var kindRow = Row("150,*");
        kindRow.Children.Add(Label("Selector kind", 0));
        // The kind-specific rows below are not wired to this combo box; each one shows or hides
        // through its own boolean path.
        var kindBox = BoundComboBox("SelectorKinds", "SelectorKind");
        Grid.SetColumn(kindBox, 1);
        kindRow.Children.Add(kindBox);
        root.Children.Add(kindRow);

        // DICOM keyword
        var dicomRow = Row("150,*", "IsDicomSelector");
        dicomRow.Children.Add(Label("DICOM keyword", 0));
        // The watermark is only hint text shown while the box is empty; it is never written into
        // DicomKeyword.
        var dicomBox = BoundTextBox("DicomKeyword", "PatientID");
        Grid.SetColumn(dicomBox, 1);
        dicomRow.Children.Add(dicomBox);
        root.Children.Add(dicomRow);

        // Field choice with a label that depends on the selector kind
        var fieldRow = Row("150,*", "IsFieldSelector");
        var fieldLabel = new TextBlock
        {
            Foreground = MutedBrush,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(fieldLabel, 0);
        // The label text is bound rather than fixed, so the same row can caption different field
        // choices.
        fieldLabel.Bind(TextBlock.TextProperty, new Binding("FieldLabel"));
        fieldRow.Children.Add(fieldLabel);
        var fieldBox = BoundComboBox("FieldOptions", "SelectedField");
        Grid.SetColumn(fieldBox, 1);
        fieldRow.Children.Add(fieldBox);
        root.Children.Add(fieldRow);

        // TIFF tag / IFD / type
        var tiffRow = Row("150,*,*", "IsTiffSelector");
        tiffRow.Children.Add(Label("TIFF tag / IFD / type", 0));
        var tagBox = BoundTextBox("TiffTag", "tag 1-65535");
        tagBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(tagBox, 1);
        tiffRow.Children.Add(tagBox);
        var tiffExtras = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        Grid.SetColumn(tiffExtras, 2);
        var ifdBox = BoundTextBox("TiffIfd", "0-31");
        ifdBox.Width = 70;
        tiffExtras.Children.Add(ifdBox);
        var typeBox = BoundTextBox("TiffType", "1-12");
        typeBox.Width = 70;
        tiffExtras.Children.Add(typeBox);
        tiffRow.Children.Add(tiffExtras);
        root.Children.Add(tiffRow);

        // Signature format
        var signatureRow = Row("150,*", "IsSignatureSelector");
        signatureRow.Children.Add(Label("Signature format", 0));
        var signatureBox = BoundComboBox("SignatureFormats", "SignatureFormat");
        Grid.SetColumn(signatureBox, 1);
        signatureRow.Children.Add(signatureBox);
        root.Children.Add(signatureRow);

        // Sidecar
        var sidecarRow = Row("150,*,Auto", "IsSidecarSelector");
        sidecarRow.Children.Add(Label("Sidecar", 0));
        var sidecarPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        Grid.SetColumn(sidecarPanel, 1);
        // The sidecar inputs sit in one horizontal panel in column 1 with fixed widths of 90, 100
        // and 150.
        var extensionBox = BoundTextBox("SidecarExtension", ".json");
        extensionBox.Width = 90;
        sidecarPanel.Children.Add(extensionBox);
        var sidecarFormatBox = BoundComboBox("SidecarFormats", "SidecarFormat");
        sidecarFormatBox.Width = 100;
        sidecarPanel.Children.Add(sidecarFormatBox);
        var sidecarKeyBox = BoundTextBox("SidecarKey", "part 1");
        sidecarKeyBox.Width = 150;
        sidecarPanel.Children.Add(sidecarKeyBox);
        sidecarRow.Children.Add(sidecarPanel);
        root.Children.Add(sidecarRow);

        var noFieldsHint = new TextBlock
        {
            Text = "filename, folder and path take no extra fields; prefer a clinical identifier and use these as when gates.",
            Foreground = MutedBrush,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        // The leading ! negates the bound boolean, so this hint is visible exactly when the field
        // row above is hidden.
        noFieldsHint.Bind(Visual.IsVisibleProperty, new Binding("!IsFieldSelector"));
        root.Children.Add(noFieldsHint);

        // Capture groups
        var captureFrame = new Border
        {
            BorderBrush = FrameBrush,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(3),
            Padding = new Thickness(6)
        };
        var capturePanel = new StackPanel { Spacing = 4 };
        captureFrame.Child = capturePanel;

        capturePanel.Children.Add(new TextBlock
        {
            Text = "Capture groups (regex)",
            FontWeight = FontWeight.Bold,
            FontSize = 12
        });

        var patternRow = Row("150,*");
        patternRow.Children.Add(Label("Pattern", 0));
        var patternBox = BoundTextBox("CapturePattern", "e.g. (?<year>\\d{4})-(?<seq>\\d+)");
        Grid.SetColumn(patternBox, 1);
        patternRow.Children.Add(patternBox);
        capturePanel.Children.Add(patternRow);

        // The template ignores the item argument; each built row picks up its
        // PairingCaptureGroupDraft as data context from its item container, so its bindings
        // resolve against that item.
        var groupList = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<PairingCaptureGroupDraft>((_, _) => BuildCaptureGroupRow())
        };
        // The group list, the add-group command and the value choices all bind by name to the same
        // inherited data context as the rest of the panel.
        groupList.Bind(ItemsControl.ItemsSourceProperty, new Binding("CaptureGroups"));
        capturePanel.Children.Add(groupList);

        var groupActions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        var addGroupButton = new Button { Content = "Add capture group" };
        addGroupButton.Classes.Add("secondary");
        addGroupButton.Bind(Button.CommandProperty, new Binding("AddCaptureGroupCommand"));
        groupActions.Children.Add(addGroupButton);
        groupActions.Children.Add(Label("Value"));
        // The value combo box lists CaptureGroupNames and writes the chosen name back to
        // SelectedCaptureGroup.
        var valueBox = BoundComboBox("CaptureGroupNames", "SelectedCaptureGroup");
        valueBox.MinWidth = 160;
        groupActions.Children.Add(valueBox);
        capturePanel.Children.Add(groupActions);

        var captureStatus = new TextBlock
        {
            Foreground = MutedBrush,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        captureStatus.Bind(TextBlock.TextProperty, new Binding("CaptureStatus"));
        // The status line, the sample row and the sample result all share the HasCapturePattern
        // path, so the three appear and disappear together.
        captureStatus.Bind(Visual.IsVisibleProperty, new Binding("HasCapturePattern"));
        capturePanel.Children.Add(captureStatus);

        var sampleRow = Row("150,*", "HasCapturePattern");
        sampleRow.Children.Add(Label("Sample text", 0));
        var sampleBox = BoundTextBox("CaptureSample", "2023-15");
        Grid.SetColumn(sampleBox, 1);
        sampleRow.Children.Add(sampleBox);
        capturePanel.Children.Add(sampleRow);

        var sampleResult = new TextBlock
        {
            Foreground = ResultBrush,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        // ResultBrush sets the computed sample result apart from the muted hint and status text.
        sampleResult.Bind(TextBlock.TextProperty, new Binding("CaptureSampleResult"));
        sampleResult.Bind(Visual.IsVisibleProperty, new Binding("HasCapturePattern"));
        capturePanel.Children.Add(sampleResult);

        capturePanel.Children.Add(new TextBlock
        {
            Text = "The chosen group becomes the value this selector reads; integer, decimal and date groups let when conditions compare with greaterThan, lessThan and their inclusive forms.",
            Foreground = MutedBrush,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        });

        // The capture frame is added last, so it sits below every selector row whatever the kind.
        root.Children.Add(captureFrame);
        return root;
    }

    /// <summary>
    /// The columns string is parsed by ColumnDefinitions: "150,*" gives a fixed 150-pixel label
    /// column and a star column that takes the remaining width. When visibleWhen is null, no
    /// visibility binding is set and the row is always shown.
    /// </summary>
    private static Grid Row(string columns, string? visibleWhen = null)
    {
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions(columns) };
        if (visibleWhen != null)
            grid.Bind(Visual.IsVisibleProperty, new Binding(visibleWhen));
        return grid;
    }

    /// <summary>
    /// When column is null, Grid.Column is left unset, so the same helper serves the StackPanel on
    /// the capture actions line as well as grid rows.
    /// </summary>
    private static TextBlock Label(string text, int? column = null)
    {
        var label = new TextBlock
        {
            Text = text,
            Foreground = MutedBrush,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        if (column.HasValue)
            Grid.SetColumn(label, column.Value);
        return label;
    }

    /// <summary>
    /// TwoWay makes edits flow back to the bound property and changes from it appear in the box.
    /// </summary>
    private static TextBox BoundTextBox(string path, string watermark)
    {
        var box = new TextBox { Watermark = watermark };
        box.Bind(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay });
        return box;
    }

    /// <summary>
    /// ItemsSource is bound with the default mode, while SelectedItem is explicitly TwoWay so that
    /// a pick in the list is written back to the selected path.
    /// </summary>
    private static ComboBox BoundComboBox(string itemsPath, string selectedPath)
    {
        var box = new ComboBox();
        box.Bind(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
        box.Bind(ComboBox.SelectedItemProperty, new Binding(selectedPath) { Mode = BindingMode.TwoWay });
        return box;
    }
}
