using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Common.Configuration;

namespace PrintServer.Tests;

/// <summary>The configuration engine's rules and errors, through XML files loaded with XConfiguration.</summary>
public class ConfigurationParserTests : IDisposable
{
    private const string C = "BrisaLio.TPS.Common.Configuration";
    private readonly string _folder = Directory.CreateTempSubdirectory("xcfg").FullName;
    private readonly string _name = "Test." + Guid.NewGuid();

    private const string Classes = $@"
  <xSection Name=""xConfigurationItemClasses"" ConfigurationItemType=""BrisaLio.Core.Configuration.XConfigurationItemClassConfigurationItem, BrisaLio.Core"">
    <xItem Name=""TagTextField"" ClassType=""{C}.TextFieldTagPrintCommandConfigurationItem, {C}"" />
  </xSection>";

    private const string Media = $@"
  <xSection Name=""TagMedia"" ConfigurationItemType=""{C}.TagMediaConfigurationItem, {C}"">
    <xItem Name=""Tag 2x1"" Units=""inches"" Width=""2"" Length=""1"" Gap=""0.125"" GapOffset=""0"" LeadingOffset=""0"" />
  </xSection>";

    private bool Load(string sections, out XConfigurationException exception, string customSections = "<xCustomSections />")
    {
        string path = Path.Combine(_folder, "Test.config");
        File.WriteAllText(path, $"<xConfiguration><xConfigurationVersion>1</xConfigurationVersion>{customSections}{sections}</xConfiguration>");
        var setup = new XConfigurationSetup(_name, typeof(XXmlFileConfigurationStorage), new XXmlConfigurationFileSettings(path), false);
        return XConfiguration.TryLoadConfiguration(setup, out exception);
    }

    private static string Tag(string attributes) => $@"
  <xSection Name=""Tags"" ConfigurationItemType=""{C}.TagConfigurationItem, {C}"">
    <xItem Name=""Price Tag"" {attributes} />
  </xSection>";

    [Fact]
    public void Load_reads_typed_values_defaults_lists_and_directives()
    {
        string sections = Classes + Media + $@"
  <xSection Name=""xLanguageStrings"" ConfigurationItemType=""BrisaLio.Core.Configuration.XLanguageStringConfigurationItem, BrisaLio.Core"">
    <xItem Name=""PriceTag"" Value=""Price tag, 2 by 1"" />
  </xSection>" + Tag(@"Description=""$:PriceTag"" Dpi=""Dpi203"" Units=""inches"" OriginCorner=""TopLeft"" TagMediaName=""Tag 2x1""
      PrintCommands=""Name:=Price|ClassName:=TagTextField|X:=0.1|Y:=0.2|FontName:=Price|ValueName:=Price;Name:=Sku|ClassName:=TagTextField|X:=0.1|Y:=0.5|FontName:=Price|ValueName:=SKU|FontWidthMultiplier:=2""");

        Assert.True(Load(sections, out var exception), string.Join("\n", exception?.Errors ?? (IEnumerable<string>)new string[0]));

        var media = XConfiguration.GetConfigurationItem<TagMediaConfigurationItem>(_name, "TagMedia", "Tag 2x1");
        Assert.Equal(2m, media.Width);
        Assert.Equal(Units.inches, media.Units);
        Assert.Equal(TagMediaType.Direct, media.MediaType);
        Assert.Equal(13, media.Density);

        var tag = XConfiguration.GetConfigurationItem<TagConfigurationItem>(_name, "Tags", "Price Tag");
        Assert.Equal("Price tag, 2 by 1", tag.Description);
        Assert.Equal(TagOriginCorner.TopLeft, tag.OriginCorner);
        Assert.Equal(new[] { "Price", "Sku" }, tag.PrintCommands.Select(c => c.Name));
        var sku = Assert.IsType<TextFieldTagPrintCommandConfigurationItem>(tag.PrintCommands[1]);
        Assert.Equal("SKU", sku.ValueName);
        Assert.Equal(0.5m, sku.Y);
        Assert.Equal(2, sku.FontWidthMultiplier);
        Assert.Equal(1, sku.FontHeightMultiplier);
    }

    [Fact]
    public void Load_reads_a_configuration_without_a_custom_sections_element()
    {
        Assert.True(Load(Media, out var exception, ""), string.Join("\n", exception?.Errors ?? (IEnumerable<string>)new string[0]));

        Assert.Equal(2m, XConfiguration.GetConfigurationItem<TagMediaConfigurationItem>(_name, "TagMedia", "Tag 2x1").Width);
    }

    [Theory]
    [InlineData(@"<xItem Name=""Tag 2x1"" Width=""2"" Length=""1"" Gap=""0"" GapOffset=""0"" />", "[TagMedia/Tag 2x1/LeadingOffset] Missing required property")]
    [InlineData(@"<xItem Name=""Tag 2x1"" Width=""2"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset="" "" />", "[TagMedia/Tag 2x1/LeadingOffset] Missing required property value")]
    [InlineData(@"<xItem Name=""Tag 2x1"" Width=""2"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset=""0"" MediaType=""Laser"" />", "Enumerated value string 'Laser' is not valid")]
    [InlineData(@"<xItem Name=""Tag 2x1"" Width=""wide"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset=""0"" />", "[TagMedia/Tag 2x1/Width] Parsing property value string 'wide'")]
    [InlineData(@"<xItem Name=""A"" Width=""2"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset=""0"" /><xItem Name=""A"" Width=""3"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset=""0"" />", "[TagMedia/A] Duplicate item name")]
    [InlineData(@"<xEntry Name=""A"" />", "[TagMedia] All elements must be named xItem")]
    [InlineData(@"<xItem Width=""2"" />", "[TagMedia] An item is missing the required 'Name' property")]
    public void Load_reports_item_errors(string items, string expectedError)
    {
        string sections = $@"<xSection Name=""TagMedia"" ConfigurationItemType=""{C}.TagMediaConfigurationItem, {C}"">{items}</xSection>";

        Assert.False(Load(sections, out var exception));
        Assert.Contains(exception.Errors, e => e.Contains(expectedError));
    }

    [Theory]
    [InlineData(@"PrintCommands=""Name:=Price|ClassName:=TagBarcode|X:=0|Y:=0""", "ClassName 'TagBarcode' not found in xConfigurationItemClasses section")]
    [InlineData(@"PrintCommands=""ClassName:=TagTextField|X:=0|Y:=0|FontName:=F|ValueName:=V""", "must provide the 'Name' attribute")]
    [InlineData(@"PrintCommands=""Name:=Price|ClassName:=TagTextField|X:=0|Y:=0|FontName:=F""", "[Tags/Price Tag/PrintCommands/ValueName] Missing required property")]
    [InlineData(@"PrintCommands=""Name:=Price|ClassName:=TagTextField|X:=0|Y""", "'Y' is not a name:=value pair")]
    [InlineData(@"Description=""$:Nowhere"" PrintCommands=""""", "Language string 'Nowhere' does not exist")]
    public void Load_reports_list_and_directive_errors(string attributes, string expectedError)
    {
        string sections = Classes + Media + Tag(@"Dpi=""Dpi203"" Units=""inches"" OriginCorner=""TopLeft"" TagMediaName=""Tag 2x1"" " + attributes);

        Assert.False(Load(sections, out var exception));
        Assert.Contains(exception.Errors, e => e.Contains(expectedError));
    }

    [Fact]
    public void Aliases_resolve_through_chains_and_circular_ones_fail_the_load()
    {
        string aliases = @"<xSection Name=""xAliases"" ConfigurationItemType=""BrisaLio.Core.Configuration.XAliasConfigurationItem, BrisaLio.Core"">
    <xItem Name=""Printer"" Value=""@:Host"" />
    <xItem Name=""Host"" Value=""127.0.0.1"" />
    {0}
  </xSection>";

        Assert.True(Load(string.Format(aliases, ""), out var exception), string.Join("\n", exception?.Errors ?? (IEnumerable<string>)new string[0]));
        Assert.Equal("127.0.0.1", XConfiguration.GetAlias(_name, "Printer"));
        Assert.Equal("@:Host", XConfiguration.GetAlias(_name, "Printer", false));
        XConfiguration.UnloadConfiguration(_name);

        Assert.False(Load(string.Format(aliases, @"<xItem Name=""A"" Value=""@:B"" /><xItem Name=""B"" Value=""@:A"" />"), out exception));
        Assert.Contains(exception.Errors, e => e.Contains("Alias 'A' is circular"));
    }

    [Fact]
    public void Load_merges_fragments_and_skips_ignored_items()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "User"));
        File.WriteAllText(Path.Combine(_folder, "User", "Wide.config"), $@"<xFragment><xSection Name=""TagMedia"">
    <xItem Name=""Tag 4x2"" Units=""inches"" Width=""4"" Length=""2"" Gap=""0.125"" GapOffset=""0"" LeadingOffset=""0"" /></xSection></xFragment>");
        string sections = $@"<xSection Name=""TagMedia"" FragmentFolderName=""User"" ConfigurationItemType=""{C}.TagMediaConfigurationItem, {C}"">
    <xItem Name=""Tag 2x1"" Width=""2"" Length=""1"" Gap=""0"" GapOffset=""0"" LeadingOffset=""0"" />
    <xItem Name=""Old"" Ignore=""true"" />
    <_xItem Name=""Draft"" />
  </xSection>";

        Assert.True(Load(sections, out var exception), string.Join("\n", exception?.Errors ?? (IEnumerable<string>)new string[0]));
        Assert.Equal(new[] { "Tag 2x1", "Tag 4x2" }, XConfiguration.GetSection<TagMediaConfigurationItem>(_name, "TagMedia").Keys.OrderBy(k => k));
    }

    [Fact]
    public void Convert_and_validate_give_a_date_or_an_enum_the_switch_does_not_list()
    {
        Assert.True(BrisaLio.Core.XValueValidator.ConvertThenValidate("", "2026-12-05", out DateTime date, out _));
        Assert.Equal(new DateTime(2026, 12, 5), date);
        Assert.True(BrisaLio.Core.XValueValidator.ValidateThenConvert("", "inches", out Units units, out _));
        Assert.Equal(Units.inches, units);
    }

    public void Dispose()
    {
        if (XConfiguration.IsLoaded(_name))
            XConfiguration.UnloadConfiguration(_name);
        Directory.Delete(_folder, true);
    }
}
