using System;
using TA.OS.AutoImport.Abstractions.Enums;

namespace TA.OS.AutoImport.Abstractions.Exceptions
{
    /// <summary>An organisation's folder can't be used for auto-import.</summary>
    public class BadDirectoryException : OSAutoImportBaseException
    {
        public BadDirectoryException(string message, string path, DirectoryPreparationResult result, Guid orgId) : base(message)
        {
            Path = path;
            Result = result;
            OrgId = orgId;
        }

        public string Path { get; }
        public DirectoryPreparationResult Result { get; }
        public Guid OrgId { get; }
    }

    /// <summary>The organisation's tokens were refused: it has to sign in again.</summary>
    public class AuthFailedException : OSAutoImportBaseException
    {
        public AuthFailedException(string message, Guid orgId, Exception innerException = null) : base(message, innerException)
        {
            OrgId = orgId;
        }

        public Guid OrgId { get; }
    }

    /// <summary>The file is already being worked on.</summary>
    public class FileIsAlreadyOperateException : OSAutoImportBaseException
    {
        public FileIsAlreadyOperateException(string message, string pathToFile) : base(message)
        {
            PathToFile = pathToFile;
        }

        public string PathToFile { get; }
    }

    /// <summary>The file is not among those being worked on.</summary>
    public class OperationOfFileNotFoundException : OSAutoImportBaseException
    {
        public OperationOfFileNotFoundException(string message, string pathToFile) : base(message)
        {
            PathToFile = pathToFile;
        }

        public string PathToFile { get; }
    }
}
