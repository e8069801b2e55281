using Amazon.Runtime;
using Amazon.S3;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Setup;
using QuataVik.ViewModels;
using QuataVik.Views;

namespace QuataVik.Tests;

/// <summary>The S3 setup wizard's sign-in step against the back end's credential sign-in.</summary>
public sealed class S3SetupSignInTests
{
    [Fact]
    public async Task The_wizard_signs_in_with_the_account_and_stores_both_session_slots()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        (await http.PostAsync("/standin/users", new StringContent("""[{"Email": "lekar@klinika.test", "Password": "tajne heslo"}]"""))).EnsureSuccessStatusCode();
        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        // The back end's URL as an earlier start kept it (on Linux the prefs file), no setting naming it.
        services.GetRequiredService<IRegistryStore>().Set(@"Software\Torterex\Propojka", "ApiCoreUrl", backEnd.Url + "/");
        var session = services.GetRequiredService<ISessionStateService>();
        var wizard = services.GetRequiredService<IViewModelFactory>().Create<S3SetupWizardViewModel>();
        try
        {
            // A refused password leaves the session empty and shows the back end's message.
            wizard.Email = "lekar@klinika.test";
            wizard.Password = "spatne";
            await wizard.SignInAsync();
            Assert.Equal("Invalid e-mail or password.", wizard.LoginMessage);
            Assert.Equal(Guid.Empty, session.UserId);

            wizard.Password = "tajne heslo";
            await wizard.SignInAsync();
            Assert.StartsWith("Signed in", wizard.LoginMessage);
            Assert.NotEqual(Guid.Empty, session.UserId);
            Assert.True(session.TryUseSlot(SessionSlot.S3));
            Assert.Equal(backEnd.Url + "/", session.ApiCoreUrl);
            Assert.Equal(string.Empty, wizard.Password);
        }
        finally
        {
            session.Logout(clearRegistry: true);
        }
    }

    [Fact]
    public async Task The_wizard_window_signs_in_and_runs_its_steps_up_to_the_daemon_against_the_back_end_and_the_bucket()
    {
        using var s3 = LoopbackServer.Start(port => $"-m moto.server -H 127.0.0.1 -p {port}");
        using var client = new AmazonS3Client(new BasicAWSCredentials("key", "secret"),
            new AmazonS3Config { ServiceURL = s3.Url, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
        await client.PutBucketAsync("clinic");
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        (await http.PostAsync("/standin/users", new StringContent("""[{"Email": "lekar@klinika.test", "Password": "heslo"}]"""))).EnsureSuccessStatusCode();
        // The device's profile: its folder, bucket and S3 keys (the back end encrypts them to the device's certificate).
        var profile = Guid.NewGuid();
        var folder = Directory.CreateTempSubdirectory("quatavik-wizard-").FullName;
        File.WriteAllText(Path.Combine(folder, "8501011234.txt"), "scan");
        (await http.PostAsync("/standin/profiles", new StringContent(System.Text.Json.JsonSerializer.Serialize(new[]
        {
            new { IdExternalDataProfile = profile, Name = "Rentgen", Path = folder,
                  SyncRole = "SOURCE", Bucket = "Clinic", AccessKey = "key", SecretKey = "secret", StorageEndpoint = s3.Url },
        })))).EnsureSuccessStatusCode();
        // The session slots the sign-in stores are read back from the registry (held in memory).
        var registry = new MemoryRegistry();
        var services = new ServiceCollection().AddTorterexServices().AddSingleton<IRegistryStore>(registry).BuildServiceProvider();
        services.GetRequiredService<IAppConfig>().Set("ApiCore:Url", backEnd.Url + "/");
        // The session a link brought, which the device step reads the device's profiles with.
        var user = Guid.NewGuid();
        services.GetRequiredService<ISessionStateService>().Login(user, backEnd.Url + "/", Bearer(user, backEnd.Url + "/"), "refresh", SessionSlot.Ephemeral, false);

        // The operator's clicks and typing in the wizard's window. The wizard is made on the UI
        // thread once the app started, as its commands take ReactiveUI's scheduler when made.
        var wizard = await HeadlessApp.RunAsync(async () =>
        {
            var wizard = services.GetRequiredService<IViewModelFactory>().Create<S3SetupWizardViewModel>();
            wizard.ExtractFilePath = true;
            wizard.ExtractionMaxDocumentBytes = "65536";
            var window = new S3SetupWizardWindow { DataContext = wizard };
            window.Show();
            await ClickAsync(window, StepPart<Button>(window, PropojkaSetupStepId.Device), wizard);
            StepPart<TextBox>(window, PropojkaSetupStepId.SignIn, 0).Text = "lekar@klinika.test";
            StepPart<TextBox>(window, PropojkaSetupStepId.SignIn, 1).Text = "heslo";
            await ClickAsync(window, StepPart<Button>(window, PropojkaSetupStepId.SignIn), wizard);
            Assert.True(wizard.Steps[1].IsDone, wizard.Steps[1].Detail);
            // The device's profiles again, now with the storage session the sign-in brought.
            await ClickAsync(window, StepPart<Button>(window, PropojkaSetupStepId.Device), wizard);
            await ClickAsync(window, window.GetVisualDescendants().OfType<Button>().Single(button => Equals(button.Content, "Automatic")), wizard);
            window.Close();
            return wizard;
        });

        // Device, sign-in, data folder, storage, pairing policy and extraction are done; the daemon is not running.
        Assert.StartsWith("Automatic stopped at step 7", wizard.AutomaticSummary);
        Assert.All(wizard.Steps.Take(6), step => Assert.True(step.IsDone, step.Title + ": " + step.Detail));
        http.DefaultRequestHeaders.Add("idTorterexUser", Guid.NewGuid().ToString());
        var saved = System.Text.Json.Nodes.JsonNode.Parse(await http.GetStringAsync($"/api/Devices/GetPropojkaDeviceProfile?idEquipment={profile}"))!;
        Assert.NotNull(saved["Pairing"]);
        // At the next start the extraction step shows what it saved.
        var restarted = new ServiceCollection().AddTorterexServices().AddSingleton<IRegistryStore>(registry).BuildServiceProvider()
            .GetRequiredService<IViewModelFactory>().Create<S3SetupWizardViewModel>();
        Assert.True(restarted.Steps.Single(step => step.Id == PropojkaSetupStepId.Extraction).IsDone);
        Assert.EndsWith("ceiling 65536 bytes.", restarted.SavedExtractionSummary);
    }

    /// <summary>The step's row's control of that type (the n-th of them).</summary>
    private static T StepPart<T>(Window window, PropojkaSetupStepId step, int index = 0) where T : Control
        => window.GetVisualDescendants().OfType<T>().Where(part => part.DataContext is PropojkaSetupStep row && row.Id == step && part.IsEffectivelyVisible).ElementAt(index);

    /// <summary>A left click in the middle of the control, then what it started runs out.</summary>
    private static async Task ClickAsync(Window window, Control control, S3SetupWizardViewModel wizard)
    {
        var point = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
        // The command starts on a later dispatcher pass.
        for (var attempt = 0; attempt < 100 && (attempt < 3 || wizard.IsRunning || wizard.IsAutomaticRunning); attempt++)
        {
            await Task.Delay(100);
        }
    }

    private static string Bearer(Guid user, string audience)
    {
        static string B64(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return B64("{\"alg\":\"none\"}") + "." + B64(System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["UserId"] = user.ToString(),
            ["aud"] = audience,
            ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
        })) + ".sig";
    }
}
