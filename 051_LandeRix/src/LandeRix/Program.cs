using LandeRix.HelperClasses;
using LandeRix.Models;

var builder = WebApplication.CreateBuilder(args);
// The Kendo stand-in's script comes from the referenced project's static web assets.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddControllersWithViews();

var app = builder.Build();
AppSettings.Load(app.Configuration, app.Environment.ContentRootPath);

app.UseStaticFiles();
app.UseWebSockets();
app.Map("/ws/session", async context =>
{
    if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
    await SessionWebSocketHandler.HandleWebSocket(await context.WebSockets.AcceptWebSocketAsync());
});
app.MapControllerRoute("default", "{controller=Home}/{action=LayoutEditor}/{id?}");

// Log in to the saved strings and read their layouts before the pages ask for them.
await FenlanorDevice.ProgramLaunchLoginSavedDevices();
await FenlanorObject.LoadFromDevices();

app.Run();
