using Microsoft.AspNetCore.Mvc;

namespace LandeRix.Controllers;

public class HomeController : Controller
{
    private readonly IConfiguration _configuration;

    public HomeController(IConfiguration configuration) => _configuration = configuration;

    public IActionResult LayoutEditor()
    {
        ViewBag.EnableDebuggingDisplays = _configuration.GetValue<bool>("AppSettings:EnableDebuggingDisplays");
        return View();
    }
}
