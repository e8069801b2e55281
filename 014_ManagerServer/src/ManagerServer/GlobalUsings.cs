// The handler files name the framework's classes (HttpHandler, HttpApplication) and the edition
// without importing their namespaces: these make them visible in every file of the server.
global using HttpFramework;
global using Edition = Manager.Edition;
global using LanguageInfo = Manager.Globalization.LanguageInfo;

// CreditCardDetails imports Manager.Utilities and uses none of its members.
namespace Manager.Utilities { }

// UserPermissionForm imports HttpFramework.Extensions and uses none of its members.
namespace HttpFramework.Extensions { }
