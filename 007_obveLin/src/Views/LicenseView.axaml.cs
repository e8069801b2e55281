/*
 * Avalonia user control whose constructor only loads its declared markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class LicenseView : UserControl
{
  public LicenseView()
  {
    // Without this call, the controls declared in the AXAML never appear.
    InitializeComponent();
  }
}
