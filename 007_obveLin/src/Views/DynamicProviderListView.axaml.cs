using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class DynamicProviderListView : UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.4.0")]
    internal UserControl DynamicProviderListControl;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.4.0")]
    internal TreeView ProvidersListBox;

    public DynamicProviderListView()
    {
        InitializeComponent();
    }


    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.4.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) AvaloniaXamlLoader.Load(this);
        var nameScope = this.FindNameScope();
        DynamicProviderListControl = nameScope?.Find<UserControl>("DynamicProviderListControl");
        ProvidersListBox = nameScope?.Find<TreeView>("ProvidersListBox");
    }
}
