/*
 * Avalonia user control that loads its markup on construction and can take a view model as its
 * data context.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class ReportIssueView : UserControl
{
    public ReportIssueView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the markup is loaded before the view model is
    /// assigned.
    /// </summary>
    public ReportIssueView(ReportIssueViewModel viewModel) : this()
    {
        this.DataContext = viewModel;
    }
}
