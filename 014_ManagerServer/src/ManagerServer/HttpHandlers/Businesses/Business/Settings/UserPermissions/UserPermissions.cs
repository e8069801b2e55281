using System.Collections.Generic;
using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.UserPermissions
{
    /// <summary>The settings' user permissions: the users who may open the business (the administrators aside), each
    /// with its access, leading to the form that sets it (UserPermissionForm).</summary>
    [NamespaceEntry]
    sealed class UserPermissions : Table
    {
        protected override string GetTitle() => Globalization.Strings.UserPermissions;

        protected override Column[] GetColumns() => new[] { new Column { Name = Globalization.Strings.Name }, new Column { Name = Globalization.Strings.UserPermissions } };

        protected override IEnumerable<Row> GetRows()
        {
            var all = Objects.Get(System.Guid.Empty);
            return all.OfType<User>().Where(x => x.Type != UserType.Administrator && x.Businesses?.Contains(FileID.Value) == true).OrderBy(x => x.Name).Select(x => new Row
            {
                Edit = new Users.UserPermissionForm { BusinessID = FileID.Value, UserID = x.Key },
                Cells = new[]
                {
                    new Cell { Value = x.Name ?? x.Username },
                    new Cell { Value = all.OfType<Manager.Model.UserPermissions>().SingleOrDefault(p => p.User == x.Key && p.Business == FileID.Value)?.AccessType == AccessType.CustomAccess ? Globalization.Strings.LimitedAccess : Globalization.Strings.FullAccess },
                },
            });
        }
    }
}
