using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.ViewModels;

namespace QuataVik.Tests;

/// <summary>The S3 setup wizard's sign-in step against the back end's credential sign-in.</summary>
public sealed class S3SetupSignInTests
{
    [Fact]
    public async Task The_wizard_signs_in_with_the_account_and_stores_both_session_slots()
    {
        var standIn = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/PropojkaBackend/propojka_backend.py");
        using var backEnd = LoopbackServer.Start(port => $"\"{standIn}\" {port}");
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        (await http.PostAsync("/standin/users", new StringContent("""[{"Email": "lekar@klinika.test", "Password": "tajne heslo"}]"""))).EnsureSuccessStatusCode();
        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        services.GetRequiredService<IAppConfig>().Set("ApiCore:Url", backEnd.Url + "/");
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
}
