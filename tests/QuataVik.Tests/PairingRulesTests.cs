using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.ViewModels;

namespace QuataVik.Tests;

/// <summary>The Pairing rules window's rule tester: the profile's policy dry run on the server over a sample of its folder.</summary>
public sealed class PairingRulesTests
{
    [Fact]
    public async Task The_rule_tester_dry_runs_the_profile_policy_over_its_folder()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        (await http.PostAsync("/standin/clients", new StringContent(JsonSerializer.Serialize(new[]
        {
            new { IdClient = Guid.NewGuid(), Identifiers = new { RC = "8501011234" } },
            new { IdClient = Guid.NewGuid(), Identifiers = new { RC = "9002021235" } },
            new { IdClient = Guid.NewGuid(), Identifiers = new { RC = "9002021235" } },
        }), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        var folder = Directory.CreateTempSubdirectory("quatavik-rules-").FullName;
        foreach (var name in new[] { "8501011234_novak.txt", "9002021235_twins.txt", "7803031236_new.txt" })
        {
            File.WriteAllText(Path.Combine(folder, name), name);
        }

        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        var config = services.GetRequiredService<IAppConfig>();
        config.Set("ExternalDataProfiles:0:IdExternalDataProfile", Guid.NewGuid().ToString());
        config.Set("ExternalDataProfiles:0:Path", folder);
        config.Set("ExternalDataProfiles:0:SyncRole", "SOURCE");
        config.Set("ExternalDataProfiles:0:Pairing", """
            {"version": 2, "rules": [{"ruleId": "rc", "priority": 1, "selector": {"kind": "filename",
              "extract": {"pattern": "^(?<rc>\\d{10})_", "value": "rc"}}, "target": {"kind": "clientIdentifier", "typeCode": "RC"}}]}
            """);
        services.GetRequiredService<ISessionStateService>().Login(Guid.NewGuid(), backEnd.Url + "/", "bearer", "refresh", SessionSlot.S3, false);
        var rules = services.GetRequiredService<PairingRulesViewModel>();

        await rules.RunAsync();

        Assert.Equal("Dry run complete.", rules.StatusText);
        // The folder's root marker, the app's own file, is no sample.
        Assert.Equal("Result: 3 file(s), PAIRED 1, NOT_FOUND 1, AMBIGUOUS 1", rules.ResultSummary);
    }

    /// <summary>The window's export and import: a skip filter goes out and comes back in.</summary>
    [Fact]
    public void A_policy_exported_with_a_skip_filter_imports_unchanged()
    {
        var policy = PairingPolicyJson.Import("""
            {"FileMask": "*.txt", "Pairing": {"version": 2, "targetAllowlist": [{"kind": "ClientIdentifier", "typeCode": "RC"}],
              "normalization": {"mode": "trimOnlyExact"}, "resolution": {"mode": "priorityTiers"},
              "rules": [{"ruleId": "rc", "priority": 1, "selector": {"kind": "identifierCandidate", "field": "PersonalId"}, "target": {"kind": "ClientIdentifier", "typeCode": "RC"}}]}}
            """);
        Assert.True(policy.IsSuccess, string.Join(" ", policy.Errors));
        var skip = new ExternalDataPairingRuleSettings
        {
            RuleId = "skip-thumbs",
            Kind = "filter",
            When = [new ExternalDataPairingV2ConditionSettings { Selector = new ExternalDataPairingV2SelectorSettings { Kind = "filename" }, Operator = "equals", EqualsValue = "Thumbs.db" }],
        };

        var exported = PairingPolicyJson.Export(policy.Selection, policy.Pairing with { Rules = [.. policy.Pairing.Rules!, skip] });
        var imported = PairingPolicyJson.Import(exported);

        Assert.True(imported.IsSuccess, string.Join(" ", imported.Errors));
        Assert.Equal(["rc", "skip-thumbs"], imported.Pairing.Rules!.Select(rule => rule.RuleId));
        Assert.True(imported.Pairing.Rules![1].IsFilter);
    }

    /// <summary>The window's export and import: a rule reading a capture group out of an identifier comes back with it.</summary>
    [Fact]
    public void A_policy_exported_with_a_capture_on_an_identifier_imports_it_again()
    {
        var target = new ExternalDataPairingV2TargetSettings { Kind = "ClientIdentifier", TypeCode = "RC" };
        var extract = new ExternalDataPairingV2ExtractSettings { Pattern = "^(?<rc>\\d{10})", Groups = [new() { Name = "rc", Type = "string" }], Value = "rc" };
        var pairing = new ExternalDataPairingSettings
        {
            Version = 2,
            TargetAllowlist = [target],
            Normalization = new() { Mode = "trimOnlyExact" },
            Resolution = new() { Mode = "priorityTiers" },
            Rules = [new() { RuleId = "rc", Priority = 1, Target = target, Selector = new() { Kind = "identifierCandidate", Field = "PersonalId", Extract = extract } }],
        };

        var imported = PairingPolicyJson.Import(PairingPolicyJson.Export(PairingFileSelectionSettings.Empty, pairing));

        Assert.True(imported.IsSuccess, string.Join(" ", imported.Errors));
        var back = imported.Pairing.Rules!.Single().Selector!.Extract!;
        Assert.Equal((extract.Pattern, extract.Value), (back.Pattern, back.Value));
        Assert.Equal(extract.Groups, back.Groups);
    }
}
