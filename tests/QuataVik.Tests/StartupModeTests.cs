using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;
using QuataVik.ViewModels;
using QuataVik.Views;

namespace QuataVik.Tests;

/// <summary>The program started in each of its modes, to its first window.</summary>
[TestCaseOrderer("QuataVik.Tests.ByNameOrderer", "QuataVik.Tests")]
public sealed class StartupModeTests
{
    /// <summary>Starts the app with the arguments and reports the main window as startup left it.</summary>
    private static Task<(ClassicDesktopStyleApplicationLifetime Lifetime, MainWindow? Window, bool Visible, AppWindowMode? Mode, object? ViewModel)> StartAsync(params string[] args)
        => HeadlessApp.RunAsync(async () =>
        {
            var app = (App)Application.Current!;
            var lifetime = HeadlessApp.Lifetime;
            lifetime.Args = args;
            lifetime.MainWindow = null;
            app.BuildServices();
            await app.StartAsync(args, CancellationToken.None);
            var window = lifetime.MainWindow as MainWindow;
            return (lifetime, window, window?.IsVisible == true, window?.CurrentMode, window?.DataContext);
        });

    [Fact]
    public async Task Without_arguments_the_main_window_opens_in_command_mode()
    {
        var (_, window, visible, mode, viewModel) = await StartAsync();

        Assert.NotNull(window);
        Assert.True(visible);
        Assert.Equal(AppWindowMode.Command, mode);
        Assert.IsType<MainViewModel>(viewModel);
    }

    [Fact]
    public async Task A_torterex_link_opens_the_main_window_and_runs_the_command()
    {
        var (_, window, visible, mode, _) = await StartAsync("torterex:check");

        Assert.NotNull(window);
        Assert.True(visible);
        Assert.Equal(AppWindowMode.Command, mode);
    }

    [Fact]
    public async Task A_polled_probefile_link_is_answered_to_the_back_end()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var file = Path.Combine(Directory.CreateTempSubdirectory("quatavik-probe-").FullName, "scan_8501011234.txt");
        File.WriteAllText(file, "probe me");
        var requestId = Guid.NewGuid();
        (await http.PostAsync("/standin/requests", Json(new
        {
            IdPropojkaRequest = requestId,
            CommandData = new { Path = file, CompleteRequestEp = "Propojka/PropojkaRequest/CompleteProbeFile" },
        }))).EnsureSuccessStatusCode();

        await StartAsync(Link("probefile", requestId, backEnd.Url));

        var request = await CompletedAsync(http, requestId);
        Assert.Equal("CompleteProbeFile", (string?)request!["CompletedAt"]);
        Assert.True((bool)request["Completion"]!["Success"]!);
        Assert.False(string.IsNullOrEmpty((string?)request["IdDevice"]));
        var envelope = request["Completion"]!["Envelope"]!;
        Assert.Contains("scan_8501011234.txt", envelope.ToJsonString());
    }

    [Fact]
    public async Task A_polled_rundryrun_link_pairs_the_profile_folder_on_the_back_end()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var folder = Directory.CreateTempSubdirectory("quatavik-dryrun-").FullName;
        File.WriteAllText(Path.Combine(folder, "8501011234_novak.txt"), "known");
        File.WriteAllText(Path.Combine(folder, "9002021235_svoboda.txt"), "unknown");
        var client = Guid.NewGuid();
        var requestId = Guid.NewGuid();
        // The device's profile with a rule reading the birth number from the file name, and one client.
        (await http.PostAsync("/standin/profiles", new StringContent($$$"""
            [{"IdExternalDataProfile": "{{{Guid.NewGuid()}}}", "Path": {{{JsonSerializer.Serialize(folder)}}}, "SyncRole": "SOURCE", "Bucket": "clinic",
              "Pairing": {"version": 2, "rules": [{"ruleId": "rc", "priority": 1, "selector": {"kind": "filename",
                "extract": {"pattern": "^(?<rc>\\d{10})_", "value": "rc"}}, "target": {"kind": "clientIdentifier", "typeCode": "RC"}}]}}]
            """))).EnsureSuccessStatusCode();
        (await http.PostAsync("/standin/clients", Json(new[] { new { IdClient = client, Identifiers = new { RC = "8501011234" } } }))).EnsureSuccessStatusCode();
        (await http.PostAsync("/standin/requests", Json(new { IdPropojkaRequest = requestId, CommandData = new { SampleLimit = 10 } }))).EnsureSuccessStatusCode();

        await StartAsync(Link("rundryrun", requestId, backEnd.Url));

        var result = (await CompletedAsync(http, requestId))["Completion"]!["Result"]!;
        Assert.Equal(1, (int)result["summary"]!["paired"]!);
        var paired = result["results"]!.AsArray().Single(file => (string?)file!["outcome"] == "paired")!;
        Assert.Equal(client.ToString(), (string?)paired["idClient"]);
        Assert.Equal("8501011234", (string?)paired["rules"]![0]!["value"]);
    }

    [Fact]
    public async Task A_later_start_of_one_install_pairs_the_profile_folder_and_its_pairing_window_opens_a_local_profile_with_its_rules()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var folder = Directory.CreateTempSubdirectory("quatavik-later-").FullName;
        File.WriteAllText(Path.Combine(folder, "8501011234_novak.txt"), "known");
        const string rule = """{"ruleId": "rc", "priority": 1, "selector": {"kind": "filename", "extract": {"pattern": "^(?<rc>\\d{10})_", "value": "rc"}}, "target": {"kind": "clientIdentifier", "typeCode": "RC"}}""";
        (await http.PostAsync("/standin/profiles", new StringContent($$$"""
            [{"IdExternalDataProfile": "{{{Guid.NewGuid()}}}", "Path": {{{JsonSerializer.Serialize(folder)}}}, "SyncRole": "SOURCE", "Bucket": "clinic", "Pairing": {"version": 2, "rules": [{{{rule}}}]}}]
            """))).EnsureSuccessStatusCode();
        (await http.PostAsync("/standin/clients", Json(new[] { new { IdClient = Guid.NewGuid(), Identifiers = new { RC = "8501011234" } } }))).EnsureSuccessStatusCode();

        // The first start stores the S3 session the profiles are read with; the second has only what is stored.
        for (var start = 1; start <= 2; start++)
        {
            var requestId = Guid.NewGuid();
            (await http.PostAsync("/standin/requests", Json(new { IdPropojkaRequest = requestId, CommandData = new { SampleLimit = 10 } }))).EnsureSuccessStatusCode();
            await StartAsync(Link("rundryrun", requestId, backEnd.Url));
            var completion = (await CompletedAsync(http, requestId))["Completion"]!;
            Assert.True((bool)completion["Success"]!, (string?)completion["Message"]);
            Assert.Equal(1, (int)completion["Result"]!["summary"]!["paired"]!);
        }

        // A local profile of the folder with two rules, as the pairing window's New stores it (its editor's export).
        var localRules = string.Join(", ", new[] { "rc", "rc-2" }.Select((id, index) => $$$"""
            {"ruleId": "{{{id}}}", "priority": {{{index + 1}}}, "selector": {"kind": "filename", "extract": {"pattern": "^(?<rc>\\d{10})_",
              "groups": [{"name": "rc", "type": "string"}], "value": "rc"}}, "target": {"kind": "ClientIdentifier", "typeCode": "RC"}}
            """));
        var (listed, rules) = await HeadlessApp.RunAsync(async () =>
        {
            var services = ((App)Application.Current!).Services;
            var local = await services.GetRequiredService<ILocalProfileStore>().CreateAsync("scans", folder,
                $$$"""
                {"Pairing": {"version": 3, "targetAllowlist": [{"kind": "ClientIdentifier", "typeCode": "RC"}], "normalization": {"mode": "trimOnlyExact"},
                  "resolution": {"mode": "priorityTiers"}, "rules": [{{{localRules}}}]}}
                """);
            var window = services.GetRequiredService<IViewFactory>().Create<PairingRulesWindow>();
            window.Show();
            var viewModel = (PairingRulesViewModel)window.DataContext!;
            for (var attempt = 0; attempt < 50 && viewModel.Profiles.Count < 2; attempt++)
            {
                await Task.Delay(100);
            }

            viewModel.SelectedProfile = viewModel.Profiles.Single(profile => profile.ProfileId == local.IdExternalDataProfile);
            var shown = (viewModel.Profiles.Count, viewModel.EditorRules.Select(row => row.RuleId).ToArray());
            window.Close();
            return shown;
        });

        // The profile the server holds and the local one, which opens with its rules.
        Assert.Equal(2, listed);
        Assert.Equal(["rc", "rc-2"], rules);
    }

    [Fact]
    public async Task A_getcurrentconfiguration_link_of_a_second_start_is_answered_by_the_running_daemon()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var requestId = Guid.NewGuid();
        (await http.PostAsync("/standin/requests", Json(new { IdPropojkaRequest = requestId, CommandData = new { } }))).EnsureSuccessStatusCode();
        await StartAsync("--daemon");
        var daemon = await HeadlessApp.RunAsync(() => Task.FromResult(((App)Application.Current!).Services));

        // A second start meets the daemon's instance channel, hands its link over and ends.
        var outcome = QuataVik.Infrastructure.Windows.SingleInstanceWindows.InitializeCore(
            [Link("getcurrentconfiguration", requestId, backEnd.Url)], daemon.GetRequiredService<IAppLifecycleCoordinator>(),
            QuataVik.Services.Logging.FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger()), CancellationToken.None);
        Assert.Equal(QuataVik.Infrastructure.Windows.SingleInstanceOutcome.ForwardedToPrimary, outcome);

        var request = await CompletedAsync(http, requestId);
        Assert.Equal("CompleteGetCurrentConfiguration", (string?)request["CompletedAt"]);
        var snapshot = request["Completion"]!["Snapshot"]!;
        Assert.Equal(backEnd.Url + "/", (string?)snapshot["Session"]!["ApiCoreUrl"]);
        Assert.Equal((string?)request["IdDevice"], (string?)snapshot["Device"]!["IdDevice"]);
    }

    [Fact]
    public async Task A_check_link_loads_the_settings_files_and_shows_the_result_with_the_certificate_diagnostics()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        // A certificate with its key in the user's store, from no token provider: not counted.
        using var certificate = AddToUserStore("CN=not a token", 1);

        await HandToDaemonAsync(Link("check", Guid.NewGuid(), backEnd.Url), "Local:Ui:AutoAcknowledgeCheckResult");
        RemoveFromUserStore(certificate);

        var viewModel = await HeadlessApp.RunAsync(() => Task.FromResult((MainViewModel)((Window)HeadlessApp.Lifetime.MainWindow!).DataContext!));
        Assert.Equal("Check success", viewModel.TopMessage);
        var lines = string.Join(" ", viewModel.Log.Items.Select(item => item.DisplayLeft));
        Assert.Contains("Log xml cssz epodani parse", lines);
        Assert.Contains("Nebyly nalezeny žádné tokenové/smart-card", lines);
    }

    [Fact]
    public async Task A_test_link_loads_the_settings_files_and_runs_no_certificate_diagnostics()
    {
        using var backEnd = LoopbackServer.StartBackEnd();

        await HandToDaemonAsync(Link("test", Guid.NewGuid(), backEnd.Url));

        var viewModel = await HeadlessApp.RunAsync(() => Task.FromResult((MainViewModel)((Window)HeadlessApp.Lifetime.MainWindow!).DataContext!));
        var lines = string.Join(" ", viewModel.Log.Items.Select(item => item.DisplayLeft));
        Assert.Contains("Log xml cssz epodani parse", lines);
        Assert.DoesNotContain("smart-card", lines);
        Assert.NotEqual("Check success", viewModel.TopMessage);
    }

    [Fact]
    public async Task An_init_link_shows_the_main_window_with_the_welcome()
    {
        var app = await HandToDaemonAsync("torterex:init");

        var (visible, viewModel) = await HeadlessApp.RunAsync(() =>
        {
            var window = app.Services.GetRequiredService<IMainWindowFactory>().TryGet().Window;
            return Task.FromResult((window.IsVisible, (MainViewModel)window.DataContext!));
        });
        Assert.True(visible);
        Assert.Equal(QuataVik.Properties.Resources.WELCOME_MESSAGE, viewModel.TopMessage);
    }

    [Theory]
    [InlineData("ereceptnew", "<ZalozeniPredpisu><Lek>Ibalgin 400</Lek></ZalozeniPredpisu>")]
    [InlineData("epoukaz", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><cuep:ZalozeniPoukazu xmlns:cuep=\"http://www.sukl.cz/erp/cuep\"><cuep:Pomucka>berle</cuep:Pomucka></cuep:ZalozeniPoukazu></soap:Body></soap:Envelope>")]
    public async Task An_e_prescription_link_signs_its_envelope_with_the_named_certificate(string command, string envelope)
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        using var doctor = AddToUserStore("CN=MUDr. Test", 30);
        var requestId = Guid.NewGuid();
        (await http.PostAsync("/standin/requests", Json(new
        {
            IdPropojkaRequest = requestId,
            CommandData = new
            {
                CertificateThumbprint = doctor.Thumbprint,
                XmlEnvelopeToSign = envelope,
                Endpoint = "https://erecept.example/ZalozeniPredpisu",
                CompleteRequestEp = "Propojka/PropojkaRequest/Complete" + command,
            },
        }))).EnsureSuccessStatusCode();

        await HandToDaemonAsync(Link(command, requestId, backEnd.Url));
        RemoveFromUserStore(doctor);

        var completion = (await CompletedAsync(http, requestId))["Completion"]!;
        Assert.Equal("https://erecept.example/ZalozeniPredpisu", (string?)completion["EpToCall"]);
        var envelopeSent = new System.Xml.XmlDocument { PreserveWhitespace = true };
        envelopeSent.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String((string)completion["SignedEnvelopeBase64"]!)));
        // The element holding the signature is what is signed (the whole document or the SOAP body's payload).
        var signatureElement = envelopeSent.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]!;
        var signed = new System.Xml.XmlDocument { PreserveWhitespace = true };
        signed.AppendChild(signed.ImportNode(signatureElement.ParentNode!, true));
        var signature = new System.Security.Cryptography.Xml.SignedXml(signed);
        signature.LoadXml((System.Xml.XmlElement)signed.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]!);
        Assert.True(signature.CheckSignature(doctor, true));
    }

    [Fact]
    public async Task An_e_prescription_sent_through_the_hub_is_signed_by_the_running_daemon()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        await using var hub = Stubs.PropojkaHub.DaemonHubStandIn.Build("http://127.0.0.1:0");
        await hub.StartAsync();
        using var hubHttp = new HttpClient { BaseAddress = new Uri(hub.Urls.First()) };
        using var doctor = AddToUserStore("CN=MUDr. Hub", 30);
        var requestId = Guid.NewGuid();
        (await http.PostAsync("/standin/requests", Json(new
        {
            IdPropojkaRequest = requestId,
            CommandData = new { CertificateThumbprint = doctor.Thumbprint, XmlEnvelopeToSign = "<ZalozeniPredpisu><Lek>Paralen</Lek></ZalozeniPredpisu>",
                Endpoint = "https://erecept.example/Zalozeni", CompleteRequestEp = "Propojka/PropojkaRequest/CompleteEreceptNew" },
        }))).EnsureSuccessStatusCode();
        // The daemon with the user's session and its tenant, connected to the hub.
        await StartAsync("--daemon");
        var services = await HeadlessApp.RunAsync(() => Task.FromResult(((App)Application.Current!).Services));
        var tenant = Guid.NewGuid();
        services.GetRequiredService<IAppConfig>().Set("Realtime:HubUrl", hubHttp.BaseAddress + "hub");
        services.GetRequiredService<IAppConfig>().Set("ApiCore:TenantId", tenant);
        services.GetRequiredService<ISessionStateService>().Login(Guid.NewGuid(), backEnd.Url + "/", Bearer(backEnd.Url), "refresh", SessionSlot.Ephemeral, false);
        var realtime = services.GetRequiredService<IDaemonRealtimeClient>();
        await realtime.StartAsync(CancellationToken.None);

        (await hubHttp.PostAsync("/standin/commands", Json(new
        {
            SchemaVersion = "v1", MessageId = Guid.NewGuid().ToString(), CorrelationId = requestId.ToString(),
            TenantId = tenant, CommandType = "EreceptNew", TimestampUtc = DateTime.UtcNow,
        }))).EnsureSuccessStatusCode();

        var completion = (await CompletedAsync(http, requestId))["Completion"]!;
        await realtime.StopAsync(CancellationToken.None);
        RemoveFromUserStore(doctor);
        Assert.Equal("https://erecept.example/Zalozeni", (string?)completion["EpToCall"]);
        Assert.Contains("SignatureValue", Encoding.UTF8.GetString(Convert.FromBase64String((string)completion["SignedEnvelopeBase64"]!)));
    }

    [Fact]
    public async Task A_sign_link_signs_the_batch_PDFs_with_the_named_certificate_and_uploads_them()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        using var doctor = AddToUserStore("CN=MUDr. Podpis", 30);
        using var pdf = new MemoryStream();
        var report = new iTextSharp.text.Document();
        iTextSharp.text.pdf.PdfWriter.GetInstance(report, pdf);
        report.Open();
        report.Add(new iTextSharp.text.Paragraph("Lekarska zprava"));
        report.Close();
        var batch = Guid.NewGuid();
        (await http.PostAsync("/standin/sign-batches", Json(new
        {
            IdBatch = batch,
            Documents = new[] { new { IdOwner = Guid.NewGuid(), DataType = "REPORT", PdfBase64 = Convert.ToBase64String(pdf.ToArray()) } },
        }))).EnsureSuccessStatusCode();
        // The legacy link: the settings' attributes in plain Base64 (back end, batch, signer's certificate, user's token).
        var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"SIGN_STORE\" profile=\"sign\" id=\"{batch}\" location=\"CURRENT_USER\" " +
                   $"thumbprint=\"{doctor.Thumbprint}\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\" lockReport=\"0\"";

        await HandToDaemonAsync("torterex:sign " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
        RemoveFromUserStore(doctor);

        var signed = JsonNode.Parse(await http.GetStringAsync($"/standin/sign-batches/{batch}"))!;
        Assert.Equal("SUCCESS", (string?)signed["Requests"]![0]!["State"]);
        var file = signed["Files"]![0]!;
        Assert.Equal("SIGNED", (string?)file["Tags"]![0]);
        var reader = new iTextSharp.text.pdf.PdfReader(Convert.FromBase64String((string)file["Content"]!));
        var signature = reader.AcroFields.VerifySignature(reader.AcroFields.GetSignatureNames().Single());
        Assert.True(signature.Verify());
        Assert.Contains("MUDr. Podpis", signature.SigningCertificate.SubjectDN.ToString());
    }

    [Fact]
    public async Task An_epodani_link_signs_the_submission_with_the_named_certificate_and_returns_the_signature()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        using var doctor = AddToUserStore("CN=MUDr. ePodani", 30);
        var nempri = Encoding.UTF8.GetBytes("<NEMPRI><Pojistenec>8501011234</Pojistenec></NEMPRI>");
        JsonNode submission = null!;
        var states = new List<string?>();
        // The named certificate signs again on the next link: using it asks for no prompt later.
        for (var link = 0; link < 2; link++)
        {
            var request = Guid.NewGuid();
            (await http.PostAsync("/standin/submissions", Json(new { IdRequest = request, IdOwner = Guid.NewGuid(), DataBase64 = Convert.ToBase64String(nempri) }))).EnsureSuccessStatusCode();
            var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"SIGN_STORE\" profile=\"sign\" id=\"{request}\" location=\"CURRENT_USER\" " +
                       $"thumbprint=\"{doctor.Thumbprint}\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\"";

            await HandToDaemonAsync("torterex:epodani " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));

            submission = JsonNode.Parse(await http.GetStringAsync($"/standin/submissions/{request}"))!;
            states.Add((string?)submission["StatusCode"]);
        }

        RemoveFromUserStore(doctor);
        Assert.Equal(["EXT_SIGNED", "EXT_SIGNED"], states);
        // A detached CMS signature of the submission's bytes by the doctor's certificate.
        var cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(nempri), true);
        cms.Decode(Convert.FromBase64String((string)submission["Signed"]!));
        cms.CheckSignature(true);
        Assert.Equal(doctor.Thumbprint, cms.SignerInfos[0].Certificate!.Thumbprint);
    }

    [Theory]
    [InlineData("prescription")]
    [InlineData("epoukaz")]
    public async Task A_legacy_prescription_link_signs_the_prescription_document_with_the_named_certificate(string command)
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        using var doctor = AddToUserStore("CN=MUDr. Recept", 30);
        var request = Guid.NewGuid();
        var prescription = "<Predpis><Lek>Ibalgin 400</Lek></Predpis>";
        (await http.PostAsync("/standin/submissions", Json(new { IdRequest = request, IdOwner = Guid.NewGuid(), DataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(prescription)) }))).EnsureSuccessStatusCode();
        var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"SIGN_STORE\" profile=\"sign\" id=\"{request}\" location=\"CURRENT_USER\" " +
                   $"thumbprint=\"{doctor.Thumbprint}\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\"";

        await HandToDaemonAsync($"torterex:{command} " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
        RemoveFromUserStore(doctor);

        var submission = JsonNode.Parse(await http.GetStringAsync($"/standin/submissions/{request}"))!;
        Assert.Equal("EXT_SIGNED", (string?)submission["StatusCode"]);
        var signed = new System.Xml.XmlDocument { PreserveWhitespace = true };
        signed.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String((string)submission["Signed"]!)));
        Assert.Equal("Ibalgin 400", signed.DocumentElement!["Lek"]!.InnerText);
        var signature = new System.Security.Cryptography.Xml.SignedXml(signed);
        signature.LoadXml((System.Xml.XmlElement)signed.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]!);
        Assert.True(signature.CheckSignature(doctor, true));
    }

    /// <summary>A signing link that names no certificate, with several in the store and no picker here, marks its own request failed.</summary>
    [Theory]
    [InlineData("prescription")]
    [InlineData("epoukaz")]
    [InlineData("epodani")]
    public async Task A_legacy_signing_link_without_a_chosen_certificate_marks_its_request_failed(string command)
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        using var first = AddToUserStore("CN=MUDr. Prvni", 30);
        using var second = AddToUserStore("CN=MUDr. Druhy", 30);
        var request = Guid.NewGuid();
        (await http.PostAsync("/standin/submissions", Json(new { IdRequest = request, IdOwner = Guid.NewGuid(), DataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("<Predpis/>")) }))).EnsureSuccessStatusCode();
        var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"SIGN_STORE\" profile=\"sign\" id=\"{request}\" location=\"CURRENT_USER\" " +
                   "thumbprint=\"\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\"";

        await HandToDaemonAsync($"torterex:{command} " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
        RemoveFromUserStore(first);
        RemoveFromUserStore(second);

        var submission = JsonNode.Parse(await http.GetStringAsync($"/standin/submissions/{request}"))!;
        Assert.Equal("EXT_ERROR_CERT", (string?)submission["StatusCode"]);
    }

    [Fact]
    public async Task A_pos_link_prints_the_receipt_on_the_fiscal_device_and_reports_it_done()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var journal = Path.Combine(Directory.CreateTempSubdirectory("quatavik-fiskal-").FullName, "journal.txt");
        var deviceScript = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/FiskalPro/fiskal_device.py");
        using var device = LoopbackServer.Start(port => $"\"{deviceScript}\" {port} \"{journal}\"");
        var request = Guid.NewGuid();
        // The back end's script for the receipt: open, one item, close; each must be acknowledged.
        string[] receipt = ["FTOPEN", "FTITEM;Ibalgin 400;1;89.00;1", "FTCLOSE;89.00"];
        (await http.PostAsync("/standin/pos", Json(new
        {
            IdRequest = request,
            Commands = receipt.Select((command, i) => new { Command = command, CheckOk = true, ShouldLog = true, Timeout = 5000, IsLast = i == receipt.Length - 1 }),
        }))).EnsureSuccessStatusCode();
        var port = new Uri(device.Url).Port;
        var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"SALE\" profile=\"pos\" id=\"{request}\" terminal=\"FiskalPro\" " +
                   $"ip=\"127.0.0.1\" port=\"{port}\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\"";

        await HandToDaemonAsync("torterex:pos " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));

        var updates = await TerminalUpdatesAsync(http, request, "EXT_COMPLETED_OK");
        Assert.Equal(["EXT_INIT", "EXT_TERMINAL_SEND", "EXT_COMPLETED_OK"], updates.Select(update => (string?)update!["StatusCode"]));
        Assert.Equal(receipt, File.ReadAllLines(journal));
    }

    [Fact]
    public async Task A_payment_link_has_the_card_terminal_take_the_amount_and_reports_the_approval()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var journal = Path.Combine(Directory.CreateTempSubdirectory("quatavik-payment-").FullName, "journal.txt");

        var completed = (await PaymentLinkUpdatesAsync(http, "SALE", journal)).Last()!;
        Assert.Equal("000", (string?)completed["ResponseCode"]);
        Assert.Equal("000001", (string?)completed["TransactionId"]);
        Assert.Equal("T00 B8900", File.ReadAllLines(journal)[0]);
    }

    [Fact]
    public async Task A_refund_link_reports_the_card_terminal_s_answer_done()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };

        var updates = await PaymentLinkUpdatesAsync(http, "REFUND", Path.Combine(Directory.CreateTempSubdirectory("quatavik-refund-").FullName, "journal.txt"));

        Assert.Equal("EXT_COMPLETED_OK", (string?)updates.Last()!["StatusCode"]);
    }

    /// <summary>A card payment link of the type given, against the terminal stand-in (journaling to the file); the updates it sent.</summary>
    private static async Task<JsonArray> PaymentLinkUpdatesAsync(HttpClient http, string type, string journal)
    {
        var terminalScript = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/PaymentTerminal/payment_terminal.py");
        using var terminal = LoopbackServer.Start(port => $"\"{terminalScript}\" {port} \"{journal}\"");
        var request = Guid.NewGuid();
        (await http.PostAsync("/standin/pos", Json(new { IdRequest = request }))).EnsureSuccessStatusCode();
        var data = $"server=\"{http.BaseAddress}\" lang=\"cs-CZ\" type=\"{type}\" profile=\"card\" id=\"{request}\" connectionID=\"{Guid.NewGuid()}\" " +
                   $"terminal=\"IngenicoAt\" ip=\"127.0.0.1\" port=\"{new Uri(terminal.Url).Port}\" amount=\"89.00\" token=\"user-token\" tokenType=\"Bearer\" log=\"0\" infoMsg=\"0\"";

        await HandToDaemonAsync("torterex:payment " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));

        return await TerminalUpdatesAsync(http, request, "EXT_COMPLETED_OK");
    }

    /// <summary>A card terminal read that ends inside its next message still gives the whole messages before it.</summary>
    [Fact]
    public void A_terminal_read_ending_inside_a_message_keeps_the_whole_ones_before_it()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var response = new QuataVik.Legacy.ResponseData();
        var read = Encoding.ASCII.GetBytes("\u0002B001R000\u0003\u0002B001F0");

        response.SetBuffer(read, read.Length);

        Assert.Equal(1, response.GetLength());
        Assert.Equal("\u0002B001R000\u0003", response.GetString(0));
    }

    [Fact]
    public async Task An_rvg_link_hands_the_patient_to_the_imaging_software_web_service()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        var journal = Path.Combine(Directory.CreateTempSubdirectory("quatavik-rvg-").FullName, "journal.txt");
        var serviceScript = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/RvgWebService/rvg_webservice.py");
        using var imaging = LoopbackServer.Start(port => $"\"{serviceScript}\" {port} \"{journal}\"");
        var data = $"server=\"{backEnd.Url}/\" lang=\"cs-CZ\" type=\"RVG_WEB\" profile=\"patient\" " +
                   $"webserviceData=\"{imaging.Url}/import?patient=8501011234&amp;name=Novak\" log=\"0\"";

        await HandToDaemonAsync("torterex:rvg " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));

        for (var attempt = 0; attempt < 20 && !File.Exists(journal); attempt++)
        {
            await Task.Delay(250);
        }

        Assert.Equal("/import patient=8501011234&name=Novak", File.ReadAllLines(journal).Single());
    }

    /// <summary>A Trophy search of the whole data folder that finds no patient folder reports the failure and leaves the link's -P.</summary>
    [Fact]
    public void A_trophy_search_finding_no_patient_folder_fails_and_keeps_the_folder_parameter()
    {
        var device = new QuataVik.Legacy.DeviceProcessInfo { DeviceType = "RVG_TROPHY_3", DataPath = Directory.CreateTempSubdirectory("quatavik-trophy-").FullName + "/", FileName = "FILEDATA.TXT" };
        device.AddParameter("-P", "none");

        Assert.False(new QuataVik.Legacy.IoFunc(null!).Search(ref device, false));
        Assert.Equal("none", device.GetParameter("-P"));
    }

    /// <summary>The status updates the agent sent for a terminal request, once one has the final status (or after 30 s).</summary>
    private static async Task<JsonArray> TerminalUpdatesAsync(HttpClient http, Guid request, string finalStatus)
    {
        var updates = new JsonArray();
        for (var attempt = 0; attempt < 60 && !updates.Any(update => (string?)update!["StatusCode"] == finalStatus); attempt++)
        {
            await Task.Delay(500);
            updates = JsonNode.Parse(await http.GetStringAsync($"/standin/pos/{request}"))!["Updates"]!.AsArray();
        }

        return updates;
    }

    /// <summary>
    /// The running daemon gets the link a second start hands over (a link run alone ends the program
    /// once answered, and with it the test's UI thread). Flags given are set on first.
    /// </summary>
    private static async Task<App> HandToDaemonAsync(string link, params string[] flags)
    {
        await StartAsync("--daemon");
        var app = await HeadlessApp.RunAsync(() => Task.FromResult((App)Application.Current!));
        foreach (var flag in flags)
        {
            app.Services.GetRequiredService<IAppConfig>().Set(flag, true);
        }

        await app.Services.GetRequiredService<IAppLifecycleCoordinator>().RunProtocolActivationAsync(
            link, ActivationSource.ForwardedArgs, false, false, CancellationToken.None);
        return app;
    }

    /// <summary>A link as the web front end makes it: the request id and the user's tokens, the token's audience naming the back end.</summary>
    private static string Link(string command, Guid requestId, string backEndUrl)
        => $"torterex:{command} v2data=" + B64($"id={requestId}&auth={{\"bt\":\"{Bearer(backEndUrl)}\",\"rt\":\"refresh\"}}");

    private static string Bearer(string backEndUrl) => B64("{\"alg\":\"none\"}") + "." + B64(JsonSerializer.Serialize(new Dictionary<string, object>
    {
        ["UserId"] = Guid.NewGuid().ToString(),
        ["aud"] = backEndUrl + "/",
        ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
    })) + ".sig";

    private static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>The stand-in's record of the request once the agent completed it.</summary>
    private static async Task<JsonNode> CompletedAsync(HttpClient http, Guid requestId)
    {
        JsonNode? request = null;
        for (var attempt = 0; attempt < 60 && request?["Completion"] is null or JsonValue; attempt++)
        {
            await Task.Delay(500);
            request = JsonNode.Parse(await http.GetStringAsync($"/standin/requests/{requestId}"));
        }

        return request!;
    }

    /// <summary>A self-signed certificate with its key, put in the user's personal store.</summary>
    private static X509Certificate2 AddToUserStore(string subject, int validDays)
    {
        using var rsa = RSA.Create(2048);
        var certificate = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(validDays));
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        return certificate;
    }

    private static void RemoveFromUserStore(X509Certificate2 certificate)
    {
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Remove(certificate);
    }

    private static StringContent Json(object body) => new(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

    /// <summary>Only a build that Velopack installed reads the update feed; this one reports so and applies nothing.</summary>
    [Fact]
    public async Task The_update_check_of_a_build_not_installed_by_Velopack_reports_no_update_it_could_apply()
    {
        await StartAsync("--daemon");
        var (status, noUpdate) = await HeadlessApp.RunAsync(async () =>
        {
            var services = ((App)Application.Current!).Services;
            services.GetRequiredService<IAppConfig>().Set("Local:Update:CustomFeedUrl", "http://127.0.0.1:19699/api/propojka/update/prod/");
            var updater = services.GetRequiredService<IUpdaterService>();
            var noUpdate = false;
            await updater.CheckAndApplyAsync([], onNoUpdateAsync: () => Task.FromResult(noUpdate = true));
            return (await updater.CheckAvailabilityAsync(), noUpdate);
        });

        Assert.True(noUpdate);
        Assert.False(status.IsInstalled);
        Assert.False(status.CanApply);
        Assert.Contains("not installed", status.ErrorMessage);
    }

    [Fact]
    public async Task The_daemon_tool_windows_open()
    {
        await StartAsync("--daemon");

        var shown = await HeadlessApp.RunAsync(() =>
        {
            var factory = ((App)Application.Current!).Services.GetRequiredService<IViewFactory>();
            Window[] windows = [factory.Create<WatchersWindow>(), factory.Create<PairingRulesWindow>(), factory.Create<S3SetupWizardWindow>(), factory.Create<ExternalDataProfileWindow>(), new AlertWindow()];
            Assert.IsType<S3SetupWizardViewModel>(windows[2].DataContext);
            foreach (var window in windows)
            {
                window.Show();
            }

            var visible = windows.Count(window => window.IsVisible);
            foreach (var window in windows)
            {
                window.Close();
            }

            return Task.FromResult(visible);
        });

        Assert.Equal(5, shown);
    }

    [Fact]
    public async Task The_automation_hook_opens_the_daemon_window_once_started()
    {
        var (lifetime, window, _, _, _) = await StartAsync("--daemon", "--automation", "tray-open", "--automation-delay-ms", "0");
        Assert.Null(window);

        for (var attempt = 0; attempt < 50 && lifetime.MainWindow is null; attempt++)
        {
            await Task.Delay(100);
        }

        var shown = await HeadlessApp.RunAsync(() => Task.FromResult(Assert.IsType<MainWindow>(lifetime.MainWindow)));
        Assert.Equal(AppWindowMode.Daemon, shown.CurrentMode);
    }

    [Fact]
    public async Task The_daemon_starts_without_a_window_and_opens_it_from_the_tray()
    {
        var (lifetime, window, _, _, _) = await StartAsync("--daemon");
        Assert.Null(window);

        await HeadlessApp.RunAsync(async () =>
        {
            var app = (App)Application.Current!;
            Assert.True(app.IsDaemon);

            // What the tray's "open window" does.
            app.Services.GetRequiredService<IWindowPresenter>()
                .PresentMainWindow(lifetime, AppWindowMode.Daemon, true, false, "tray:open");
            await Task.Yield();

            var shown = Assert.IsType<MainWindow>(lifetime.MainWindow);
            Assert.Equal(AppWindowMode.Daemon, shown.CurrentMode);

            // The user closes it, and the tray opens it again.
            shown.Close();
            Assert.False(shown.IsVisible);
            app.Services.GetRequiredService<IWindowPresenter>()
                .PresentMainWindow(lifetime, AppWindowMode.Daemon, true, false, "tray:open");
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.True(shown.IsVisible);
            return true;
        });
    }
}
