using System;
using System.IO;
using System.Linq;
using Manager;
using ManagerServer.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using B = ManagerServer.HttpHandlers.Businesses.Business;

namespace ManagerServer
{
    /// <summary>
    /// The server: answers every path with its handler class on 127.0.0.1. Settings (appsettings.json,
    /// environment, or --Name value): RpcUrl and SubscriptionUrl (the billing back end), AttachmentsUrl (the S3 store attachments are fetched from), SentryDsn, DataFolder (default: "Manager" under the user's local data),
    /// Port (default 8080), Edition (Server, Cloud, Enterprise, Free, Windows; default Server).
    /// The files the pages link live under /resources (the folder "resources" beside the program).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var settings = builder.Configuration;
            if (!string.IsNullOrWhiteSpace(settings["DataFolder"]))
                ApplicationData.BaseDirectory = settings["DataFolder"];
            var edition = new[] { Edition.Server, Edition.Cloud, Edition.Enterprise, Edition.Free, Edition.Windows }
                .FirstOrDefault(x => string.Equals(x.Name, settings["Edition"], StringComparison.OrdinalIgnoreCase)) ?? Edition.Server;
            Edition.Current = edition;
            ManagerRPC.Client.Url = settings["RpcUrl"] ?? ManagerRPC.Client.Url;
            HttpHandlers.Billing.StartSubscription.Url = settings["SubscriptionUrl"] ?? HttpHandlers.Billing.StartSubscription.Url;
            HttpHandlers.Attachments.FixAttachments.Url = settings["AttachmentsUrl"] ?? HttpHandlers.Attachments.FixAttachments.Url;
            // Errors go to Sentry when a SentryDsn is set (none: the SDK stays off); the filter drops aborted uploads.
            builder.WebHost.UseSentry(o => { o.Dsn = settings["SentryDsn"] ?? ""; o.AddExceptionFilter(new SentryExceptionFilter()); });
            builder.WebHost.UseUrls("http://127.0.0.1:" + (settings["Port"] ?? "8080"));

            // The queries (Manager.Query: the summary, reports, lists) read the general ledger this server computes.
            Manager.Query.GeneralLedger.GeneralLedger.Ledger = (objects, fileId, basis) => Extensions.Transactions.GetTransactions(new LedgerReader(fileId), basis);

            var app = builder.Build();
            var application = new HttpApplication(typeof(Program).Assembly) { Edition = edition, Authorize = Authorize };
            // The licence record: a free trial from the first start (until billing marks it paid).
            var license = application.Objects.Get(Guid.Empty).OfType<Manager.Model.License>().SingleOrDefault(x => x.Key == Manager.Serialization.License);
            if (license == null)
                application.Objects.Put(Guid.Empty, license = new Manager.Model.License { Key = Manager.Serialization.License, IsTrial = true, Timestamp = DateTime.UtcNow });
            application.NoSubscription = license.IsTrial;
            LanguageInfo.UpdateStrings(Manager.Query.Language.GetLanguage(application.Objects).Name);

            var resources = Path.Combine(AppContext.BaseDirectory, "resources");
            if (Directory.Exists(resources))
                app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(resources), RequestPath = "/resources" });
            app.Run(context =>
            {
                if (context.Request.Path == "/")
                {
                    context.Response.Redirect(new HttpHandlers.Login().ToUrl());
                    return System.Threading.Tasks.Task.CompletedTask;
                }
                HttpHandlers.Preferences.Formats.Apply(application.Objects);
                return application.ProcessRequest(context);
            });
            return app;
        }

        /// <summary>A page but those the sign-in needs goes to the login page without a session (as Businesses does); a
        /// business's pages are refused to a user with no access to it and, in the Cloud edition, lead to Expired once
        /// the free trial (30 days, as CreditCardDetails counts it) has ended with no subscription.</summary>
        static bool Authorize(HttpFramework.HttpHandler page)
        {
            if (page is HttpHandlers.Login or HttpHandlers.Healthy or HttpHandlers.Preferences.Logo or HttpHandlers.ResetPassword)
                return true;
            var application = (HttpApplication)page.Application;
            if (application.Edition != Edition.Enterprise && page.GetCurrentUser() == null)
            {
                page.Response.Redirect(new HttpHandlers.Login().ToUrl());
                return false;
            }
            var business = page is HttpHandlers.Businesses.Business.BusinessTemplate named && named.FileID != null ? HttpHandlers.Businesses.Business.BusinessTemplate.ToKey(named.FileID) : page.FileID;
            if (business == null)
                return true;
            var permissions = page.GetCurrentUserPermissions(business);
            if (permissions.AccessType == Manager.Model.AccessType.None)
                throw new HttpException(403);
            // With limited access, a form's POST (a new object without Key, else an update) or a batch operation's (a
            // delete) on the pages of a tab goes no further than the actions permitted on that tab (none where not granted),
            // on a page of no tab (a bank account's, a cash receipt's) no further than the user's permitted actions.
            if (page.Request.Method == "POST" && page is B.Form or B.BatchOperations && permissions.AccessType == Manager.Model.AccessType.CustomAccess)
            {
                var tabs = TabsExtensions.GetTabs(page, false, business.Value).GetAll().Select(x => (x.Name, Namespace: x.HttpHandler.GetType().Namespace))
                    .Where(x => page.GetType().Namespace == x.Namespace || page.GetType().Namespace.StartsWith(x.Namespace + ".")).OrderByDescending(x => x.Namespace.Length).ToArray();
                var granted = new BusinessPermissions(page, business.Value, permissions).Tabs;
                var actions = tabs.Length == 0 ? permissions.PermittedActions : tabs.Where(x => x.Namespace == tabs[0].Namespace && granted.ContainsKey(x.Name)).Select(x => granted[x.Name]).Min();
                var (needed, action) = page is B.BatchOperations ? (Manager.Model.PermittedActions.View_Create_Update_Delete, "delete")
                    : page.Key == null ? (Manager.Model.PermittedActions.View_Create, "create") : (Manager.Model.PermittedActions.View_Create_Update, "update");
                if (!(actions <= needed))
                {
                    page.Response.StatusCode = 400;
                    page.Response.Write("You don't have a permission to " + action + " this object.");
                    return false;
                }
            }
            var license = application.Objects.Get(Guid.Empty).OfType<Manager.Model.License>().SingleOrDefault(x => x.Key == Manager.Serialization.License);
            if (application.Edition == Edition.Cloud && application.NoSubscription && (license == null || license.IsTrial && license.Timestamp.AddDays(30) < DateTime.UtcNow))
            {
                page.Response.Redirect(new HttpHandlers.Billing.Expired().ToUrl());
                return false;
            }
            return true;
        }

        /// <summary>The business whose ledger is read (no path answers it: it takes its business on construction).</summary>
        sealed class LedgerReader : HttpFramework.HttpHandler
        {
            internal LedgerReader(Guid fileId) => FileID = fileId;
        }
    }
}
