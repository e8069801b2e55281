/*
 * Central organization record; each dependent type, OrgAuthInfo, AutoImportSettings,
 * AutoSignSettings and OrgStat, carries an OrgId pointing here and appears on Org as a single
 * reference.
 */
using System;

using TA.DB.Abstractions.Models.AutoSign;

namespace TA.DB.Abstractions.Models
{
    public class Org
    {
        public Guid Id { get; set; }

        public Guid OsAbonentId { get; set; }

        public string Inn { get; set; }

        public string ShortName { get; set; }

        public string SearchString { get; set; }

        public DateTime DateOfAdd { get; set; }

        public virtual OrgAuthInfo OrgAuthInfo { get; set; }

        public virtual AutoImportSettings AutoImportSettings { get; set; }

        public virtual AutoSignSettings AutoSignSettings { get; set; }

        public virtual OrgStat OrgStat { get; set; }
    }
}
