/*
 * Avalonia user control whose view-model constructor chains to the parameterless one, so markup
 * loads before DataContext is set.
 */
using Avalonia.Controls;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class ReportIssueSuccessView : UserControl
{
    public ReportIssueSuccessView()
    {
        InitializeComponent();
    }

    public ReportIssueSuccessView(ReportIssueSuccessViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }
}
