/*
 * Per-organization import settings row, linked to its Org by OrgId and the Org navigation
 * property, with enable and directory-state flags.
 */
using System;

namespace TA.DB.Abstractions.Models
{
    public class AutoImportSettings
    {
        public Guid Id { get; set; }

        public Guid OrgId { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDirectoryBad { get; set; }

        public string DirectoryPath { get; set; }

        public DateTime DateOfAdd { get; set; }

        public virtual Org Org { get; set; }
    }
}
