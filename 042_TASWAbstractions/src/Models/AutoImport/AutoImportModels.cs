using System;
using TA.SW.Abstractions.Models.Base;

namespace TA.SW.Abstractions.Models.AutoImport
{
    // The auto-import DTOs, written from AutoImportService that fills and reads them.
    public class AuthData : AuthDataBase
    {
        public string Inn { get; set; }
        public string RefreshToken { get; set; }
        public DateTime AccessTokenExpTime { get; set; }
        public DateTime RefreshTokenExpTime { get; set; }
    }

    public class InputOrg
    {
        public AuthData OrgAuthData { get; set; }
        public string DirectoryPath { get; set; }
    }

    public class SavedOrg
    {
        public Guid AbonentId { get; set; }
        public string Name { get; set; }
        public string Inn { get; set; }
    }

    public class OutputOrg
    {
        public Guid OrgId { get; set; }
        public SavedOrg SavedOrg { get; set; }
        public string DirectoryPath { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsExpired { get; set; }
        public bool IsDirectoryBad { get; set; }
    }

    public class CheckDirectoryResult
    {
        public string FullDirectoryPath { get; set; }
        public bool IsCreated { get; set; }
    }

    public class OrgExistStatus
    {
        public bool Exist { get; set; }
    }
}
