using Microsoft.AspNetCore.Razor.Hosting;

// The two compiled views as MVC finds them by path.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_ModelExport_ExportLayout), "mvc.1.0.view", "/Views/ModelExport/ExportLayout.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Home_LayoutEditor), "mvc.1.0.view", "/Views/Home/LayoutEditor.cshtml")]
