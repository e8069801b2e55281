using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using obveLin.Models;

namespace obveLin.Views;

/// <summary>
/// History of a repeated error: the occurrences, newest first, on the left; the chosen one's full
/// text on the right.
/// </summary>
public class ErrorOccurrencesDialog : Window
{
    public ErrorOccurrencesDialog(ErrorNotificationPayload payload, int occurrenceCount)
    {
        Title = $"{payload.Title} ({occurrenceCount} times)";
        Width = 720;
        Height = 400;
        var details = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true };
        var list = new ListBox
        {
            ItemsSource = payload.Occurrences.Reverse().ToList(),
            ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<ErrorOccurrence>((o, _) =>
                new TextBlock { Text = $"{o.Timestamp.ToLocalTime():HH:mm:ss}  {o.Summary}", TextTrimming = TextTrimming.CharacterEllipsis }),
        };
        list.SelectionChanged += (_, _) => details.Text = (list.SelectedItem as ErrorOccurrence)?.FullDetails ?? "";
        list.SelectedIndex = 0;
        var close = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
        close.Click += (_, _) => Close();
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("2*,3*"), RowDefinitions = new RowDefinitions("*,Auto"), Margin = new Thickness(12) };
        grid.Children.Add(list);
        Grid.SetColumn(details, 1);
        details.Margin = new Thickness(12, 0, 0, 0);
        grid.Children.Add(details);
        Grid.SetRow(close, 1);
        Grid.SetColumnSpan(close, 2);
        close.Margin = new Thickness(0, 12, 0, 0);
        grid.Children.Add(close);
        Content = grid;
    }
}
