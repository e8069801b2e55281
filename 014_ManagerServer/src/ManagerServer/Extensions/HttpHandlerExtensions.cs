/*
 * Works out who the current user is and what they may do in a business. GetCurrentUser reads the
 * session cookie and matches it against the users in the application-wide database. The
 * administrator, permission and restriction checks all start from that user; in the Enterprise
 * edition no user is looked up and full access follows. The UserPermissions record it yields
 * narrows the bank and cash account lists, and BusinessPermissions turns it into the tabs, reports
 * and settings a user is offered.
 */
using System;
using System.Linq;
using Manager.Converters.UniversalJson;
using Manager.Model;

namespace ManagerServer.Extensions
{
    internal static class HttpHandlerExtensions
    {
        /// <summary>The objects of the handler's business.</summary>
        internal static Manager.Database GetEntityObjects(this HttpHandler httpHandler) => httpHandler.Objects.Get(httpHandler.FileID.Value);

        /// <summary>
        /// Enterprise counts as administrator with no session check. Otherwise, a valid session of
        /// an Administrator user is required.
        /// </summary>
        internal static bool IsAdministrator(this HttpHandler httpHandler)
        {
            var edition = ((HttpApplication)httpHandler.Application).Edition;

            if (edition == Edition.Enterprise)
            {
                return true;
            }

            var currentUser = GetCurrentUser(httpHandler);
            return (currentUser != null && currentUser.Type == UserType.Administrator);
        }

        internal static UserPermissions GetCurrentUserPermissions(this HttpHandler httpHandler) => httpHandler.GetCurrentUserPermissions(httpHandler.FileID);

        /// <summary>What the current user may do in a business.</summary>
        internal static UserPermissions GetCurrentUserPermissions(this HttpHandler httpHandler, Guid? fileId)
        {
            var application = ((HttpApplication)httpHandler.Application);
            var edition = application.Edition;

            if (edition == Edition.Enterprise)
            {
                return new UserPermissions { AccessType = AccessType.Write };
            }

            // The checks run in order. No valid session gives None, an administrator gets Write in
            // every business, and any other user needs the business listed on their user record.
            var currentUser = GetCurrentUser(httpHandler);

            if (currentUser == null)
            {
                return new UserPermissions { AccessType = AccessType.None };
            }

            if (currentUser.Type == UserType.Administrator)
            {
                return new UserPermissions { AccessType = AccessType.Write };
            }

            if (currentUser.Businesses != null && fileId != null && currentUser.Businesses.Contains(fileId.Value))
            {
                // The stored record for this user and business is returned as is, with its custom
                // grants; SingleOrDefault throws if more than one matches.
                var userPermissions = application.Objects.Get(Guid.Empty).OfType<UserPermissions>().SingleOrDefault(x => x.User == currentUser.Key && x.Business == fileId.Value);

                if (userPermissions == null)
                {
                    // No admin has yet configured the default custom user permissions.
                    // This should not be a possible situation, but in this event of a
                    // programming error, default to Write permissions.
                    return new UserPermissions { AccessType = AccessType.Write };
                }

                return userPermissions;
            }

            // Reached for a user whose list lacks this business, or when no business ID is given.
            return new UserPermissions { AccessType = AccessType.None };
        }

        /// <summary>What the current user may see of a business named by the bytes of its file name: what the menus
        /// (tabs, reports index, settings index) offer them.</summary>
        internal static BusinessPermissions GetCurrentUserPermissions(this HttpHandler httpHandler, byte[] fileId)
        {
            // The file name bytes become the business key, which both the permission lookup and
            // BusinessPermissions use.
            var key = HttpHandlers.Businesses.Business.BusinessTemplate.ToKey(fileId);
            return new BusinessPermissions(httpHandler, key, httpHandler.GetCurrentUserPermissions(key));
        }

        internal static BankAccount[] GetBankAccountsAfterUserPermissions(this HttpHandler httpHandler)
        {
            // Accounts flagged as form defaults are dropped before any permission filter.
            var bankAccounts = httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<BankAccount>().Where(x => !x.IsFormDefault()).ToArray();
            var userPermissions = httpHandler.GetCurrentUserPermissions();

            // Only custom access narrows the list. With bank and cash access off the list is
            // empty; with a non-empty BankAccounts2 only those keys remain; with a null or empty
            // list every account is kept. Any other access type returns the full list.
            if (userPermissions.AccessType == AccessType.CustomAccess)
            {
                if (!userPermissions.BankAndCashAccounts)
                {
                    return new BankAccount[0];
                }

                if (userPermissions.BankAccounts2 != null && userPermissions.BankAccounts2.Length > 0)
                {
                    return bankAccounts.Where(x => userPermissions.BankAccounts2.Contains(x.Key)).ToArray();
                }
            }

            return bankAccounts;
        }

        internal static CashAccount[] GetCashAccountsAfterUserPermissions(this HttpHandler httpHandler)
        {
            var cashAccounts = httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<CashAccount>().Where(x => !x.IsFormDefault()).ToArray();
            var userPermissions = httpHandler.GetCurrentUserPermissions();

            // Same rules as for bank accounts, using CashAccounts2.
            if (userPermissions.AccessType == AccessType.CustomAccess)
            {
                if (!userPermissions.BankAndCashAccounts)
                {
                    return new CashAccount[0];
                }

                if (userPermissions.CashAccounts2 != null && userPermissions.CashAccounts2.Length > 0)
                {
                    return cashAccounts.Where(x => userPermissions.CashAccounts2.Contains(x.Key)).ToArray();
                }
            }

            return cashAccounts;
        }

        internal static User GetCurrentUser(this HttpHandler httpHandler)
        {
            var edition = ((HttpApplication)httpHandler.Application).Edition;

            if (edition == Edition.Enterprise)
            {
                return null;
            }

            var cookie = httpHandler.Request.Cookies["session"];

            if (cookie == null)
            {
                return null;
            }

            if (String.IsNullOrWhiteSpace(cookie.Value))
            {
                return null;
            }

            // The value starts with a 22-character short form of the user key, followed by a
            // 22-character session string. Only those first 44 characters are read, so an
            // 88-character value is checked on the same prefix.
            if (cookie.Value.Length != 44 && cookie.Value.Length != 88)
            {
                return null;
            }

            var userKey = GuidShortString.FromShortString(cookie.Value.Substring(0, 22));
            var session = cookie.Value.Substring(22, 22);
            var users = httpHandler.Application.Objects.Get(Guid.Empty).OfType<User>().ToArray();
            var user = users.SingleOrDefault(x => x.Key == userKey);

            if (user == null)
            {
                return null;
            }

            // The session part must equal the one stored on the user, so a changed Session makes
            // older cookies fail here.
            if (user.Session != session)
            {
                return null;
            }

            return user;
        }

        internal static void EnsureCurrentUserNotRestricted(this HttpHandler httpHandler)
        {
            var currentUser = GetCurrentUser(httpHandler);

            // Only Restricted users are refused; a missing session or the Enterprise edition
            // passes.
            if (currentUser != null && currentUser.Type == UserType.Restricted)
            {
                throw new Exception("Restricted");
            }
        }
    }

    /// <summary>
    /// What the current user may see of a business: all of it (FullAccess), or, with custom access, the tabs, reports
    /// and settings entries granted (by name, each with the actions permitted); reports and settings only with the
    /// Reports and Settings tabs granted. No access grants nothing.
    /// </summary>
    internal sealed class BusinessPermissions
    {
        readonly HttpHandler httpHandler;
        readonly Guid fileId;

        public readonly bool FullAccess;
        /// <summary>
        /// Stays empty when access is full or none; custom access replaces it with the granted
        /// tabs.
        /// </summary>
        public readonly Dictionary<string, PermittedActions?> Tabs = new Dictionary<string, PermittedActions?>();
        /// <summary>None while the Reports tab is not granted.</summary>
        public readonly Dictionary<string, PermittedActions?> Reports;
        /// <summary>None while the Settings tab is not granted.</summary>
        public readonly Dictionary<string, PermittedActions?> Settings;

        internal BusinessPermissions(HttpHandler httpHandler, Guid fileId, UserPermissions permissions)
        {
            this.httpHandler = httpHandler;
            this.fileId = fileId;
            // Write and FullAccess both count as full. With full access, None or NotPermitted,
            // Tabs stays empty and Reports and Settings stay null.
            FullAccess = permissions.AccessType == AccessType.Write || permissions.AccessType == AccessType.FullAccess;
            if (FullAccess || permissions.AccessType == AccessType.None || permissions.AccessType == AccessType.NotPermitted)
                return;
            // The entries by name: each is named as its field in its collection.
            Dictionary<string, PermittedActions?> Granted(Type collection) => collection.GetFields().Select(x => x.Name)
                .Where(x => typeof(UserPermissions).GetField(x)?.GetValue(permissions) is true).ToDictionary(x => x, x => (PermittedActions?)permissions.PermittedActions);
            // Granted reads each field name of a collection type. It keeps the name when
            // UserPermissions has a field of that name whose value is true. Every kept entry
            // shares the user's single PermittedActions value.
            Tabs = Granted(typeof(TabsExtensions.Collection));
            if (permissions.Reports)
                Reports = Granted(typeof(ManagerServer.Extensions.Reports.Collection));
            if (permissions.Settings)
                Settings = Granted(typeof(SettingsExtensions.Collection));
        }

        /// <summary>Whether the pages of a namespace are offered: with custom access, those of the granted entries' pages
        /// (and the namespaces they stand under).</summary>
        public bool CanView(string @namespace)
        {
            if (FullAccess)
                return true;
            // The namespaces are worked out on first call and cached in granted. They come from
            // the HttpHandler types behind the granted tabs, reports and settings entries.
            granted ??= TabsExtensions.GetTabs(httpHandler, false, fileId).GetAll().Where(x => Tabs.ContainsKey(x.Name)).Select(x => x.HttpHandler)
                .Concat(ManagerServer.Extensions.Reports.GetReports(httpHandler, fileId).GetAll().Where(x => Reports?.ContainsKey(x.Name) == true).Select(x => x.HttpHandler))
                .Concat(SettingsExtensions.GetSettings(httpHandler, false, fileId).GetAll().Where(x => Settings?.ContainsKey(x.Name) == true).Select(x => x.HttpHandler))
                .Select(x => x.GetType().Namespace).ToArray();
            // A namespace matches itself or any namespace beneath it: "A.B" is offered for a
            // granted "A.B.C" but not for "A.BC".
            return granted.Any(x => x == @namespace || x.StartsWith(@namespace + "."));
        }

        string[] granted;
    }
}
