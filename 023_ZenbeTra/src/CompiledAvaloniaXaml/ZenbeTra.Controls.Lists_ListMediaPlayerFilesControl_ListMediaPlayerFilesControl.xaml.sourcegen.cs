/*
 * Builds the visual tree for one media-file entry of a list in code. The tree is a bordered row
 * with a thumbnail button, the file name, status labels, a details flyout and context menus, with
 * overlay panels and round action buttons stacked over the row. Build creates the tree from the
 * top down and calls small factory helpers that each add or return one piece: glyphs, labels, menu
 * items, overlays, buttons and detail rows. Dynamic values come through Reflect, Combine, Resource
 * and Localize, which run Avalonia markup extensions against the same IServiceProvider. Item paths
 * bind to the entry's DataContext, while command paths reach the enclosing ListBox's DataContext.
 * SetOrBind decides for each value whether to bind it or assign it, and OnPlatform picks a margin
 * for each platform.
 */
#pragma warning disable CS0108, CS1701, CS1702, CS0105 // suppress "Foo hides inherited Foo" / binding redirects warnings
#nullable enable
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Buttons;
using ZenbeTra.Controls.Images;
using ZenbeTra.Localization;

namespace CompiledAvaloniaXaml
{
    public partial class dw
    {
        private partial class XamlClosure_36
        {
            private partial class XamlClosure_37
            {
                /// <summary>
                /// Returns the root Border, and the bindings inside it resolve against whatever
                /// DataContext the tree is given, so each call yields an independent row. Children
                /// of one Panel are drawn in the order they are added, with later ones on top, and
                /// the layering of overlays and buttons at the end relies on that order.
                /// </summary>
                public static object Build(IServiceProvider services)
                {
                    // Looked up once so that named elements can be registered. If services is null
                    // or offers no INameScope, nameScope is null and the null-conditional Register
                    // calls below do nothing.
                    var nameScope = services?.GetService(typeof(INameScope)) as INameScope;

                    var border = new Border();
                    border.BorderThickness = new Thickness(2, 2, 2, 2);
                    border.Classes.Add("ListMediaPlayer");
                    // BindClass toggles a style class from a bound boolean. The leading ! negates
                    // IsValid, so IsDisabled is on exactly when IsValid is false, while IsOpen
                    // follows IsOpen directly.
                    border.BindClass("IsDisabled", Reflect(services!, "!IsValid"), null!);
                    border.BindClass("IsOpen", Reflect(services!, "IsOpen"), null!);

                    // A plain Panel places all its children in the same area, which lets the
                    // overlays and the Remove button added at the end sit over the grid.
                    var rootPanel = new Panel();
                    border.Child = rootPanel;

                    var grid = new Grid();
                    rootPanel.Children.Add(grid);
                    // Both arguments give a 16px right margin; on a platform that is neither macOS
                    // nor Windows, OnPlatform returns a zero Thickness.
                    grid.Margin = OnPlatform(new Thickness(0, 0, 16, 0), new Thickness(0, 0, 16, 0));
                    grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                    // A transparent background, unlike no background, lets the whole grid area
                    // receive pointer input, so a right-click on empty space still reaches the
                    // grid.
                    grid.Background = TransparentBrush();
                    // The columns are the thumbnail at 40px, duration at 64px, size at 68px, a
                    // star column for the file type, and the verified mark at 24px. For example, a
                    // grid 500px wide gives the star column 500-40-64-68-24 = 304px.
                    grid.ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(40, GridUnitType.Pixel),
                        new ColumnDefinition(64, GridUnitType.Pixel),
                        new ColumnDefinition(68, GridUnitType.Pixel),
                        new ColumnDefinition(1, GridUnitType.Star),
                        new ColumnDefinition(24, GridUnitType.Pixel)
                    };
                    // Row 0 holds the name and row 1 the status labels; both rows size to their
                    // content, and the thumbnail spans both.
                    grid.RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto)
                    };
                    grid.ShowGridLines = false;
                    // The grid, and with it its descendants, is enabled only when all three
                    // conditions hold: the file is valid, not in use and not being downloaded.
                    // BoolConverters.And yields true only when every input is true.
                    grid.Bind(InputElement.IsEnabledProperty, Combine(BoolConverters.And,
                        Reflect(services!, "IsValid"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "!IsRecordBeingDownloaded")));

                    // RemoveFile is the one grid menu item with no visibility binding, so it is
                    // always listed. The . parameter path passes the entry's DataContext itself,
                    // and $parent[ListBox] climbs to the nearest ListBox ancestor, so the command
                    // comes from the list's data context rather than from the item.
                    var gridFlyout = new SingleMenuFlyout();
                    gridFlyout.Items.Add(CreateMenuItem(services!, "$parent[ListBox].DataContext.RemoveFile", ".", "OptionRemove"));

                    // Unlike the other items, this one passes FullName as its parameter. It shows
                    // only for a usable file whose FileType, run through the EnumEquals resource
                    // converter with parameter DAV, yields true.
                    var verifyItem = CreateMenuItem(services!, "$parent[ListBox].DataContext.VerifyAuthenticity", "FullName", "Common.VerifyAuthenticity");
                    verifyItem.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "IsValid"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "!IsRecordBeingDownloaded"),
                        Reflect(services!, "FileType", Converter(services!, "EnumEquals"), "DAV")));
                    gridFlyout.Items.Add(verifyItem);

                    // Bound to exactly the same conditions as the verify item, so the two items
                    // appear and disappear together.
                    var exportItem = CreateMenuItem(services!, "$parent[ListBox].DataContext.ExportFile", ".", "Common.ExportMP4");
                    exportItem.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "IsValid"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "!IsRecordBeingDownloaded"),
                        Reflect(services!, "FileType", Converter(services!, "EnumEquals"), "DAV")));
                    gridFlyout.Items.Add(exportItem);

                    // Passes SDKPort and swaps the file-type condition for IsOpen, so the item
                    // appears only for an open, usable entry.
                    var closeItem = CreateMenuItem(services!, "$parent[ListBox].DataContext.OnCloseChannel", "SDKPort", "Common.Close");
                    closeItem.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "IsValid"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "!IsRecordBeingDownloaded"),
                        Reflect(services!, "IsOpen")));
                    gridFlyout.Items.Add(closeItem);

                    grid.ContextFlyout = gridFlyout;

                    // The 40x40 thumbnail area spans both rows. Its children overlap, so the
                    // bitmap button and the four glyphs share one spot and their visibility
                    // bindings decide what shows.
                    var thumbnailPanel = new Panel();
                    grid.Children.Add(thumbnailPanel);
                    Grid.SetRowSpan(thumbnailPanel, 2);
                    thumbnailPanel.Width = 40;
                    thumbnailPanel.Height = 40;
                    thumbnailPanel.Margin = new Thickness(8, 0, 8, 0);

                    // Registered as ButtonAccount and disabled while IsBusy is true. Its
                    // FlyoutContent, set further down, is the details card built by CreateDetails.
                    var accountButton = new FlyoutButton();
                    thumbnailPanel.Children.Add(accountButton);
                    accountButton.Name = "ButtonAccount";
                    nameScope?.Register("ButtonAccount", accountButton);
                    accountButton.Classes.Add("Account");
                    accountButton.Delay = 100;
                    accountButton.Background = TransparentBrush();
                    accountButton.HorizontalOffset = -4;
                    accountButton.VerticalOffset = 0;
                    accountButton.Bind(InputElement.IsEnabledProperty, Reflect(services!, "!IsBusy"));

                    // IsNotNull hides the image whenever Bitmap is null, and a null Bitmap is the
                    // shared precondition for every glyph below.
                    var image = new CustomImage();
                    accountButton.Content = image;
                    image.Name = "Image";
                    nameScope?.Register("Image", image);
                    image.Width = 40;
                    image.Height = 40;
                    image.Margin = new Thickness(0, 0, 0, 0);
                    image.HorizontalAlignment = HorizontalAlignment.Center;
                    image.VerticalAlignment = VerticalAlignment.Center;
                    image.Focusable = false;
                    image.Bind(Visual.IsVisibleProperty, Reflect(services!, "Bitmap", ObjectConverters.IsNotNull));
                    image.Bind(Image.SourceProperty, Reflect(services!, "Bitmap"));
                    image.Stretch = Stretch.Fill;

                    // The details card is built once per row, and its bindings resolve against the
                    // same DataContext as the row.
                    accountButton.FlyoutContent = CreateDetails(services!);

                    // Every glyph needs a null Bitmap, so a real thumbnail always replaces them.
                    // This glyph also needs the same three conditions that enable the grid. For
                    // example, with Bitmap null, IsValid true, IsFileUsed false and
                    // IsRecordBeingDownloaded false, this glyph shows and the invalid and
                    // downloading glyphs stay hidden.
                    var playableGlyph = CreateGlyph("P");
                    thumbnailPanel.Children.Add(playableGlyph);
                    playableGlyph.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                        Reflect(services!, "IsValid"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "!IsRecordBeingDownloaded")));

                    // Shows for an invalid file with no bitmap while no download is running;
                    // during a download the downloading glyph shows instead.
                    var invalidGlyph = CreateGlyph("N");
                    thumbnailPanel.Children.Add(invalidGlyph);
                    invalidGlyph.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                        Reflect(services!, "!IsValid"),
                        Reflect(services!, "!IsRecordBeingDownloaded")));

                    // Needs only a null Bitmap and a running download; validity and use are not
                    // checked.
                    var downloadingGlyph = CreateGlyph("M");
                    thumbnailPanel.Children.Add(downloadingGlyph);
                    downloadingGlyph.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                        Reflect(services!, "IsRecordBeingDownloaded")));

                    // Needs only a null Bitmap and IsFileUsed; no other flag is checked.
                    var inUseGlyph = CreateGlyph("X");
                    thumbnailPanel.Children.Add(inUseGlyph);
                    inUseGlyph.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                        Reflect(services!, "IsFileUsed")));

                    // Spans columns 1 to 3, so the name gets 64 + 68 + the star width. The tooltip
                    // carries the full Name for when the text is trimmed.
                    var nameText = new TextBlock();
                    grid.Children.Add(nameText);
                    Grid.SetRow(nameText, 0);
                    Grid.SetColumn(nameText, 1);
                    Grid.SetColumnSpan(nameText, 3);
                    nameText.Margin = OnPlatform(new Thickness(2, 6, 0, 0), new Thickness(2, 6, 0, 0));
                    nameText.HorizontalAlignment = HorizontalAlignment.Left;
                    nameText.VerticalAlignment = VerticalAlignment.Top;
                    nameText.FontSize = 13;
                    nameText.Bind(TextBlock.TextProperty, Reflect(services!, "Name"));
                    nameText.TextTrimming = TextTrimming.PrefixCharacterEllipsis;
                    SetOrBind(nameText, ToolTip.TipProperty, Reflect(services!, "Name"));

                    // Every status label sits in row 1. This label and the corrupted label cover
                    // columns 1 and 2, over the duration and size labels. Those two labels need
                    // both IsRecordBeingDownloaded and IsFileUsed to be false, so they are hidden
                    // whenever this label shows.
                    var tryAgainLabel = AddStatusLabel(grid, 1, 2, new Thickness(0, 0, 0, 8));
                    SetOrBind(tryAgainLabel, ContentControl.ContentProperty, Localize(services!, "Common.TryAgainLater"));
                    SetOrBind(tryAgainLabel, ToolTip.TipProperty, Localize(services!, "Common.TryAgainLater"));
                    // BoolConverters.Or is true as soon as either flag is true.
                    tryAgainLabel.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.Or,
                        Reflect(services!, "IsRecordBeingDownloaded"),
                        Reflect(services!, "IsFileUsed")));

                    var corruptedLabel = AddStatusLabel(grid, 1, 2, new Thickness(0, 0, 0, 8));
                    SetOrBind(corruptedLabel, ContentControl.ContentProperty, Localize(services!, "Common.CorruptedFile"));
                    SetOrBind(corruptedLabel, ToolTip.TipProperty, Localize(services!, "Common.CorruptedFile"));
                    // An And over a single input simply passes !IsValid through.
                    corruptedLabel.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "!IsValid")));

                    var durationLabel = AddStatusLabel(grid, 1, 1, new Thickness(0, 0, 0, 8));
                    // Duration goes through the SecondsToTimespan converter, taken from resources,
                    // before it is displayed.
                    durationLabel.Bind(ContentControl.ContentProperty, Reflect(services!, "Duration", Converter(services!, "SecondsToTimespan")));
                    SetOrBind(durationLabel, ToolTip.TipProperty, Localize(services!, "Common.Duration"));
                    durationLabel.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "!IsRecordBeingDownloaded"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "IsValid")));

                    // Placed in column 2, with an 8px left gap after the duration.
                    var sizeLabel = AddStatusLabel(grid, 2, 1, new Thickness(8, 0, 0, 8));
                    sizeLabel.Bind(ContentControl.ContentProperty, Reflect(services!, "Length", Converter(services!, "FileLengthToString")));
                    SetOrBind(sizeLabel, ToolTip.TipProperty, Localize(services!, "Common.Size"));
                    sizeLabel.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services!, "!IsRecordBeingDownloaded"),
                        Reflect(services!, "!IsFileUsed"),
                        Reflect(services!, "IsValid")));

                    // A large, faint character right-aligned in the star column, produced from
                    // FileType by the FileTypeToChar resource converter. It has no visibility
                    // binding, so it stays visible in every state.
                    var fileTypeLabel = AddStatusLabel(grid, 3, 1, new Thickness(0, 0, 0, 4));
                    fileTypeLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    fileTypeLabel.Classes.Add("FontButton2");
                    fileTypeLabel.Bind(ContentControl.ContentProperty, Reflect(services!, "FileType", Converter(services!, "FileTypeToChar")));
                    fileTypeLabel.FontSize = 32;
                    fileTypeLabel.Opacity = 0.2;
                    SetOrBind(fileTypeLabel, ToolTip.TipProperty, Localize(services!, "Common.FileType"));

                    // The verified and unverified marks share column 4 with the same character and
                    // size; only the foreground brush, the tooltip and the visibility binding
                    // differ. This mark shows when Validation, passed through EnumEquals with
                    // parameter NoError, yields true.
                    var verifiedLabel = AddStatusLabel(grid, 4, 1, new Thickness(0, 0, 0, 10));
                    verifiedLabel.Classes.Add("FontButton2");
                    verifiedLabel.Content = "V";
                    verifiedLabel.FontSize = 20;
                    SetOrBind(verifiedLabel, TemplatedControl.ForegroundProperty, Resource(services!, "HighlightBrush"));
                    verifiedLabel.Bind(Visual.IsVisibleProperty, Reflect(services!, "Validation", Converter(services!, "EnumEquals"), "NoError"));
                    verifiedLabel.Opacity = 1;
                    SetOrBind(verifiedLabel, ToolTip.TipProperty, Localize(services!, "File.VerifiedWithAuthentication"));

                    var unverifiedLabel = AddStatusLabel(grid, 4, 1, new Thickness(0, 0, 0, 10));
                    unverifiedLabel.Classes.Add("FontButton2");
                    unverifiedLabel.Content = "V";
                    unverifiedLabel.FontSize = 20;
                    SetOrBind(unverifiedLabel, TemplatedControl.ForegroundProperty, Resource(services!, "ErrorBrush"));
                    unverifiedLabel.Opacity = 1;
                    SetOrBind(unverifiedLabel, ToolTip.TipProperty, Localize(services!, "File.VerifiedWithoutAuthentication"));
                    // An Or over three EnumEquals comparisons on Validation, so a single match is
                    // enough to show the mark.
                    unverifiedLabel.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.Or,
                        Reflect(services!, "Validation", Converter(services!, "EnumEquals"), "FrameWatermark"),
                        Reflect(services!, "Validation", Converter(services!, "EnumEquals"), "FrameSequenceError"),
                        Reflect(services!, "Validation", Converter(services!, "EnumEquals"), "FrameDataError")));

                    // Overlays are added to rootPanel after the grid, so they lie over it. Each
                    // one has a transparent background that catches pointer input across the whole
                    // row, and its own context menu. This overlay covers a corrupted file with no
                    // bitmap and offers only Remove.
                    AddOverlay(services!, rootPanel,
                        Combine(BoolConverters.And,
                            Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                            Reflect(services!, "!IsValid"),
                            Reflect(services!, "!IsRecordBeingDownloaded")),
                        "Common.CorruptedFile",
                        CreateMenuItem(services!, "$parent[ListBox].DataContext.RemoveFile", ".", "OptionRemove"));

                    // Shows while a download runs on a file that is not in use. It also offers
                    // only Remove, with a tooltip from the TryAgainAfterDownloadFinished key.
                    AddOverlay(services!, rootPanel,
                        Combine(BoolConverters.And,
                            Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                            Reflect(services!, "IsRecordBeingDownloaded"),
                            Reflect(services!, "!IsFileUsed")),
                        "File.TryAgainAfterDownloadFinished",
                        CreateMenuItem(services!, "$parent[ListBox].DataContext.RemoveFile", ".", "OptionRemove"));

                    // Shows for a file in use with no bitmap and no running download. It lists
                    // Update before Remove, and the returned panel is kept so the Update button
                    // can be placed inside it.
                    var inUseOverlay = AddOverlay(services!, rootPanel,
                        Combine(BoolConverters.And,
                            Reflect(services!, "Bitmap", ObjectConverters.IsNull),
                            Reflect(services!, "IsFileUsed"),
                            Reflect(services!, "!IsRecordBeingDownloaded")),
                        "File.InUseSystem",
                        CreateMenuItem(services!, "$parent[ListBox].DataContext.UpdateFile", ".", "Common.UpdateFile"),
                        CreateMenuItem(services!, "$parent[ListBox].DataContext.RemoveFile", ".", "OptionRemove"));

                    // Because the Update button lives inside the in-use overlay, it is visible
                    // only while that overlay is. It sits at the bottom right with the same margin
                    // on both platforms.
                    inUseOverlay.Children.Add(CreateFileButton(services!, nameScope, "Update",
                        new Thickness(0, 0, 2, 2), new Thickness(0, 0, 2, 2), VerticalAlignment.Bottom,
                        "$parent[ListBox].DataContext.UpdateFile", "Common.UpdateFile", "FontButton", "∞", 18));

                    // Added last to rootPanel, so it draws above the grid and every overlay in all
                    // states. It sits at the top right and is 4px lower on Windows than on macOS.
                    rootPanel.Children.Add(CreateFileButton(services!, nameScope, "Remove",
                        new Thickness(0, 0, 0, 0), new Thickness(0, 4, 0, 0), VerticalAlignment.Top,
                        "$parent[ListBox].DataContext.RemoveFile", "Tooltip.Remove", "FontButton2", "Q", 20));

                    return border;
                }

                /// <summary>
                /// Builds the card shown by the thumbnail button's flyout: a rounded, slightly
                /// transparent panel 610px wide, with the bitmap on the left and a column of
                /// labelled rows on the right. The resolution, frame-rate and initial-time rows
                /// hide when their source is null, so the card shrinks to the data available.
                /// </summary>
                private static Border CreateDetails(IServiceProvider services)
                {
                    var details = new Border();
                    details.Width = 610;
                    details.Padding = new Thickness(8, 8, 8, 8);
                    SetOrBind(details, Border.BackgroundProperty, Resource(services, "ThemeBackgroundBrush"));
                    details.CornerRadius = new CornerRadius(8, 8, 8, 8);
                    details.Opacity = 0.95;

                    var grid = new Grid();
                    details.Child = grid;
                    grid.ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(0, GridUnitType.Auto),
                        new ColumnDefinition(1, GridUnitType.Star)
                    };
                    // Seven auto-sized rows hold the title, resolution, frame rate, initial time,
                    // duration, size and path; the preview spans all of them.
                    grid.RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto),
                        new RowDefinition(0, GridUnitType.Auto)
                    };

                    // Fixed at 233x144 with Stretch.Fill, so the bitmap is scaled to that box
                    // whatever its own aspect ratio.
                    var preview = new Image();
                    grid.Children.Add(preview);
                    Grid.SetRowSpan(preview, 7);
                    Grid.SetColumn(preview, 0);
                    preview.Width = 233;
                    preview.Height = 144;
                    preview.Margin = new Thickness(0, 0, 8, 0);
                    preview.Bind(Image.SourceProperty, Reflect(services, "Bitmap"));
                    preview.Stretch = Stretch.Fill;

                    var title = new TextBlock();
                    grid.Children.Add(title);
                    Grid.SetRow(title, 0);
                    Grid.SetColumn(title, 1);
                    title.Margin = OnPlatform(new Thickness(4, 0, 0, 0), new Thickness(4, 0, 0, 0));
                    title.FontSize = 13;
                    title.FontWeight = FontWeight.Bold;
                    title.Bind(TextBlock.TextProperty, Reflect(services, "Name"));
                    title.TextTrimming = TextTrimming.CharacterEllipsis;
                    SetOrBind(title, ToolTip.TipProperty, Reflect(services, "Name"));

                    // Visible only when both Width and Height are non-null, through an And over
                    // two IsNotNull checks.
                    var resolutionRow = AddDetailRow(grid, 1);
                    resolutionRow.Bind(Visual.IsVisibleProperty, Combine(BoolConverters.And,
                        Reflect(services, "Width", ObjectConverters.IsNotNull),
                        Reflect(services, "Height", ObjectConverters.IsNotNull)));
                    resolutionRow.Children.Add(CreateCaption(services, "Common.Resolution"));
                    var resolutionValue = CreateValueLabel();
                    resolutionRow.Children.Add(resolutionValue);
                    // StringFormat fills {0} and {1} in the order the bindings are added, so a
                    // Width of 1920 and a Height of 1080 give ": 1920x1080px". The leading colon
                    // follows the caption label.
                    var resolution = new MultiBinding { StringFormat = ": {0}x{1}px" };
                    resolution.Bindings.Add(Reflect(services, "Width"));
                    resolution.Bindings.Add(Reflect(services, "Height"));
                    resolutionValue.Bind(ContentControl.ContentProperty, resolution);

                    var frameRateRow = AddDetailRow(grid, 2);
                    frameRateRow.Bind(Visual.IsVisibleProperty, Reflect(services, "FrameRate", ObjectConverters.IsNotNull));
                    frameRateRow.Children.Add(CreateCaption(services, "Common.FrameRate"));
                    var frameRateValue = CreateValueLabel();
                    frameRateRow.Children.Add(frameRateValue);
                    // Reflect leaves the converter and parameter unset and applies only the
                    // format, so a FrameRate of 25 shows as ": 25fps".
                    frameRateValue.Bind(ContentControl.ContentProperty, Reflect(services, "FrameRate", null, null, ": {0}fps"));

                    var initialTimeRow = AddDetailRow(grid, 3);
                    initialTimeRow.Bind(Visual.IsVisibleProperty, Reflect(services, "DateTime", ObjectConverters.IsNotNull));
                    initialTimeRow.Children.Add(CreateCaption(services, "Common.InitialTime"));
                    var initialTimeValue = CreateValueLabel();
                    initialTimeRow.Children.Add(initialTimeValue);
                    initialTimeValue.Bind(ContentControl.ContentProperty, Reflect(services, "DateTime", null, null, ": {0}"));

                    // Unlike the three rows above, the duration and size rows have no visibility
                    // binding, so they always show.
                    var durationRow = AddDetailRow(grid, 4);
                    durationRow.Children.Add(CreateCaption(services, "Common.Duration"));
                    var durationValue = CreateValueLabel();
                    durationRow.Children.Add(durationValue);
                    // The converter runs first and the format is applied to its output, so the
                    // text reads ": " followed by the converted duration.
                    durationValue.Bind(ContentControl.ContentProperty, Reflect(services, "Duration", Converter(services, "SecondsToTimespan"), null, ": {0}"));

                    var sizeRow = AddDetailRow(grid, 5);
                    sizeRow.Children.Add(CreateCaption(services, "Common.Size"));
                    var sizeValue = CreateValueLabel();
                    sizeRow.Children.Add(sizeValue);
                    sizeValue.Bind(ContentControl.ContentProperty, Reflect(services, "Length", Converter(services, "FileLengthToString"), null, ": {0}"));

                    var pathRow = AddDetailRow(grid, 6);
                    pathRow.Children.Add(CreateCaption(services, "Common.Path"));
                    // A TextBlock is used here so the text can be trimmed: a fixed 286px width
                    // with CharacterEllipsis cuts long paths at the end, and the tooltip keeps the
                    // full FullName.
                    var pathText = new TextBlock();
                    pathRow.Children.Add(pathText);
                    pathText.Width = 286;
                    SetOrBind(pathText, ToolTip.TipProperty, Reflect(services, "FullName"));
                    pathText.Margin = OnPlatform(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0));
                    pathText.Bind(TextBlock.TextProperty, Reflect(services, "FullName", null, null, ": {0}"));
                    pathText.TextTrimming = TextTrimming.CharacterEllipsis;

                    return details;
                }

                /// <summary>
                /// Puts a horizontal StackPanel in the given row of column 1 and returns it for the
                /// caller to fill with a caption and a value. CreateDetails uses rows 1 to 6.
                /// </summary>
                private static StackPanel AddDetailRow(Grid grid, int row)
                {
                    var stackPanel = new StackPanel();
                    grid.Children.Add(stackPanel);
                    Grid.SetRow(stackPanel, row);
                    Grid.SetColumn(stackPanel, 1);
                    stackPanel.Orientation = Orientation.Horizontal;
                    return stackPanel;
                }

                /// <summary>
                /// A bold caption whose text comes from Localize. Passing it through SetOrBind
                /// handles both a binding and a plain value returned by the extension.
                /// </summary>
                private static Label CreateCaption(IServiceProvider services, string key)
                {
                    var label = new Label();
                    label.Margin = OnPlatform(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0));
                    SetOrBind(label, ContentControl.ContentProperty, Localize(services, key));
                    label.FontWeight = FontWeight.Bold;
                    return label;
                }

                /// <summary>
                /// The caller binds Content after adding the label to its row.
                /// </summary>
                private static Label CreateValueLabel()
                {
                    var label = new Label();
                    label.Margin = OnPlatform(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0));
                    return label;
                }

                /// <summary>
                /// A 40px glyph in a 40x40 box, matching the thumbnail area and styled through the
                /// FontButton2 class. It is not focusable, so keyboard focus skips it.
                /// </summary>
                private static Label CreateGlyph(string glyph)
                {
                    var label = new Label();
                    label.Width = 40;
                    label.Height = 40;
                    label.Background = TransparentBrush();
                    label.Margin = new Thickness(0, 0, 0, 0);
                    label.Classes.Add("FontButton2");
                    label.Content = glyph;
                    label.Focusable = false;
                    label.FontSize = 40;
                    return label;
                }

                /// <summary>
                /// Places a status label in row 1 of the main grid, left- and bottom-aligned. The
                /// column span is set only when it is above 1, because 1 is already the default.
                /// The same margin is passed for both platforms, so any other platform gets zero.
                /// </summary>
                private static Label AddStatusLabel(Grid grid, int column, int columnSpan, Thickness margin)
                {
                    var label = new Label();
                    grid.Children.Add(label);
                    Grid.SetRow(label, 1);
                    Grid.SetColumn(label, column);
                    if (columnSpan > 1)
                        Grid.SetColumnSpan(label, columnSpan);
                    label.Margin = OnPlatform(margin, margin);
                    label.HorizontalAlignment = HorizontalAlignment.Left;
                    label.VerticalAlignment = VerticalAlignment.Bottom;
                    return label;
                }

                /// <summary>
                /// Adds a transparent panel to parent whose visibility follows isVisible. The panel
                /// holds a CustomToolTip placed to the right with the localized tipKey text, and a
                /// context flyout with items in the given order. The panel is returned so callers
                /// can add more children.
                /// </summary>
                private static Panel AddOverlay(IServiceProvider services, Panel parent, MultiBinding isVisible, string tipKey, params MenuItem[] items)
                {
                    var overlay = new Panel();
                    parent.Children.Add(overlay);
                    overlay.Background = TransparentBrush();

                    var flyout = new SingleMenuFlyout();
                    foreach (var item in items)
                        flyout.Items.Add(item);
                    overlay.ContextFlyout = flyout;
                    overlay.Bind(Visual.IsVisibleProperty, isVisible);

                    var toolTip = new CustomToolTip();
                    overlay.Children.Add(toolTip);
                    toolTip.Placement = PlacementMode.Right;
                    SetOrBind(toolTip, CustomToolTip.TipProperty, Localize(services, tipKey));
                    return overlay;
                }

                /// <summary>
                /// Builds a small round action button from a transparent panel that layers a
                /// tooltip, a 16px circle and a glyph label. Command comes from commandPath and
                /// CommandParameter is always the entry itself, through the . path. The name is
                /// registered only when a scope exists.
                /// </summary>
                private static Button CreateFileButton(IServiceProvider services, INameScope? nameScope, string name,
                    Thickness osxMargin, Thickness windowsMargin, VerticalAlignment verticalAlignment,
                    string commandPath, string tipKey, string glyphClass, string glyph, double glyphSize)
                {
                    var button = new Button();
                    button.Name = name;
                    nameScope?.Register(name, button);
                    button.Margin = OnPlatform(osxMargin, windowsMargin);
                    button.Padding = new Thickness(0, 0, 0, 0);
                    button.HorizontalAlignment = HorizontalAlignment.Right;
                    button.VerticalAlignment = verticalAlignment;
                    button.Classes.Add("File");
                    button.Bind(Button.CommandProperty, Reflect(services, commandPath));
                    SetOrBind(button, Button.CommandParameterProperty, Reflect(services, "."));

                    var content = new Panel();
                    button.Content = content;
                    content.Background = TransparentBrush();

                    var toolTip = new CustomToolTip();
                    content.Children.Add(toolTip);
                    SetOrBind(toolTip, CustomToolTip.TipProperty, Localize(services, tipKey));

                    var circle = new Border();
                    content.Children.Add(circle);
                    circle.Width = 16;
                    circle.Height = 16;
                    circle.HorizontalAlignment = HorizontalAlignment.Center;
                    circle.VerticalAlignment = VerticalAlignment.Center;
                    SetOrBind(circle, Border.BackgroundProperty, Resource(services, "AltBrush"));
                    // A corner radius equal to the full 16px size rounds the square into a circle.
                    circle.CornerRadius = new CornerRadius(16, 16, 16, 16);

                    var glyphLabel = new Label();
                    content.Children.Add(glyphLabel);
                    // The -1 left margin shifts the glyph 1px left inside the circle.
                    glyphLabel.Margin = new Thickness(-1, 0, 0, 0);
                    glyphLabel.HorizontalAlignment = HorizontalAlignment.Center;
                    glyphLabel.VerticalAlignment = VerticalAlignment.Center;
                    glyphLabel.Classes.Add(glyphClass);
                    glyphLabel.Content = glyph;
                    glyphLabel.FontSize = glyphSize;
                    glyphLabel.FontWeight = FontWeight.Thin;

                    return button;
                }

                /// <summary>
                /// Each call creates a new MenuItem, because a control can have only one parent.
                /// Remove appears in the grid flyout and in all three overlays, so each needs its
                /// own instance. commandPath binds Command, parameterPath binds CommandParameter,
                /// and headerKey is localized into Header.
                /// </summary>
                private static MenuItem CreateMenuItem(IServiceProvider services, string commandPath, string parameterPath, string headerKey)
                {
                    var item = new MenuItem();
                    item.Classes.Add("WithoutCheckbox");
                    item.Bind(MenuItem.CommandProperty, Reflect(services, commandPath));
                    SetOrBind(item, MenuItem.CommandParameterProperty, Reflect(services, parameterPath));
                    SetOrBind(item, HeaderedSelectingItemsControl.HeaderProperty, Localize(services, headerKey));
                    return item;
                }

                /// <summary>
                /// Configures a ReflectionBindingExtension and lets it produce the binding against
                /// services. Options left null are not set, so the extension's defaults apply.
                /// Paths are resolved by reflection on the DataContext when the binding attaches.
                /// </summary>
                private static IBinding Reflect(IServiceProvider services, string path, IValueConverter? converter = null, object? converterParameter = null, string? stringFormat = null)
                {
                    var extension = new ReflectionBindingExtension(path);
                    if (converter != null)
                        extension.Converter = converter;
                    if (converterParameter != null)
                        extension.ConverterParameter = converterParameter;
                    if (stringFormat != null)
                        extension.StringFormat = stringFormat;
                    return extension.ProvideValue(services);
                }

                /// <summary>
                /// Collects the bindings into one MultiBinding whose converter receives all their
                /// values in the given order; here that converter is BoolConverters.And or Or.
                /// </summary>
                private static MultiBinding Combine(IMultiValueConverter converter, params IBinding[] bindings)
                {
                    var multiBinding = new MultiBinding { Converter = converter };
                    foreach (var binding in bindings)
                        multiBinding.Bindings.Add(binding);
                    return multiBinding;
                }

                /// <summary>
                /// A StaticResource lookup for key, done once when called rather than tracking
                /// later resource changes.
                /// </summary>
                private static object? Resource(IServiceProvider services, object key)
                {
                    return new StaticResourceExtension(key).ProvideValue(services);
                }

                /// <summary>
                /// A hard cast: a resource under key that is not an IValueConverter throws
                /// InvalidCastException. A null result passes through, and Reflect then sets no
                /// converter.
                /// </summary>
                private static IValueConverter? Converter(IServiceProvider services, object key)
                {
                    return (IValueConverter?)Resource(services, key);
                }

                /// <summary>
                /// Calls the localization markup extension with key. Its result may be a binding or
                /// a plain value, which is why callers hand it to SetOrBind.
                /// </summary>
                private static object? Localize(IServiceProvider services, string key)
                {
                    return new LocalizeExtension(key).ProvideValue(services);
                }

                /// <summary>
                /// Binds when value is an IBinding and otherwise assigns it directly, null
                /// included.
                /// </summary>
                private static void SetOrBind(AvaloniaObject target, AvaloniaProperty property, object? value)
                {
                    if (value is IBinding binding)
                        target.Bind(property, binding);
                    else
                        target.SetValue(property, value);
                }

                /// <summary>
                /// Checks OSX first and then WINDOWS, and returns a zero Thickness on any other
                /// platform. For example, OnPlatform((0,0,0,0),(0,4,0,0)) yields a 4px top margin
                /// only on Windows.
                /// </summary>
                private static Thickness OnPlatform(Thickness osx, Thickness windows)
                {
                    if (OnPlatformExtension<Thickness>.ShouldProvideOption("OSX"))
                        return osx;
                    if (OnPlatformExtension<Thickness>.ShouldProvideOption("WINDOWS"))
                        return windows;
                    return default;
                }

                private static IBrush TransparentBrush()
                {
                    // 0x00FFFFFF read as ARGB has alpha 0, so the brush is fully transparent;
                    // unlike a null background, it still takes part in pointer hit-testing.
                    return new ImmutableSolidColorBrush(0x00FFFFFFu);
                }
            }
        }
    }
}
