using System;
using System.IO;
using System.Threading;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;

namespace TA.OS.AutoImport.Abstractions.Models
{
    /// <summary>A file auto-import is working on (saved in the state file between runs).</summary>
    public class ImportFileInfo
    {
        public string PathToFile { get; set; }
        public string PathToDirectory => Path.GetDirectoryName(PathToFile);
        public AutoImportStatus Status { get; set; }
        /// <summary>Counted retries in the current status.</summary>
        public int CountInCurrentStatus { get; set; }
        /// <summary>The file's id on the server after upload.</summary>
        public Guid Id { get; set; }

        public override string ToString() => $"Path={PathToFile}, Status={Status}, Count={CountInCurrentStatus}, Id={Id}";
    }
}

namespace TA.OS.AutoImport.Abstractions.Models.DB
{
    /// <summary>One organisation's auto-import data from the database.</summary>
    public class OrgData
    {
        public Guid OrgId { get; set; }
        public string Inn { get; set; }
        public string OrgName { get; set; }
        public string PathToFolder { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDirectoryBad { get; set; }
        public AuthDataToOrg AuthDataToOrg { get; set; }

        public override string ToString() =>
            $"OrgId={OrgId}, Inn={Inn}, OrgName={OrgName}, PathToFolder={PathToFolder}, IsEnabled={IsEnabled}, IsDirectoryBad={IsDirectoryBad}, IsExpired={AuthDataToOrg?.IsExpired}";
    }

    public class AuthDataToOrg
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime AccessTokenExpTime { get; set; }
        public DateTime RefreshTokenExpTime { get; set; }
        public bool IsExpired { get; set; }
    }
}

namespace TA.OS.AutoImport.Abstractions.Models.Parameters
{
    /// <summary>A file queued for upload.</summary>
    public class OSFileParams
    {
        public string PathToFile { get; set; }
        public IOSImportParams ImportParams { get; set; }
        public CancellationToken CancellationToken { get; set; }

        public override string ToString() => $"PathToFile={PathToFile}, OrgId={ImportParams?.OrgId}";
    }

    /// <summary>An uploaded file queued for draft import or its status check.</summary>
    public class ImportDraftParams : OSFileParams
    {
        public ImportDraftParams()
        {
        }

        public ImportDraftParams(Guid fileId, OSFileParams fileParams)
        {
            FileId = fileId;
            PathToFile = fileParams.PathToFile;
            ImportParams = fileParams.ImportParams;
            CancellationToken = fileParams.CancellationToken;
        }

        public Guid FileId { get; set; }

        public override string ToString() => base.ToString() + $", FileId={FileId}";
    }

    /// <summary>One piece of a file uploaded in chunks (Index from 1).</summary>
    public class ChunkParams
    {
        public Guid Id { get; set; }
        public int Index { get; set; }
        public Stream Content { get; set; }
        public long CommonFileSize { get; set; }
        public string FileName { get; set; }

        public override string ToString() => $"Id={Id}, Index={Index}, Length={Content?.Length}, CommonFileSize={CommonFileSize}, FileName={FileName}";
    }
}

namespace TA.OS.AutoImport.Abstractions.Models.OsImportHandler
{
    public class UploadResult
    {
        public UploadResult(OperationResult result, Guid id)
        {
            Result = result;
            Id = id;
        }

        public OperationResult Result { get; }
        public Guid Id { get; }
    }
}

namespace TA.OS.AutoImport.Abstractions.Models.Responses
{
    public class CommonResponse
    {
        public CommonResponse(ResponseStatus status, string serverResponse)
        {
            Status = status;
            ServerResponse = serverResponse;
        }

        public ResponseStatus Status { get; }
        public string ServerResponse { get; }
    }

    public class UploadResponse : CommonResponse
    {
        public UploadResponse(ResponseStatus status, string serverResponse, Guid id) : base(status, serverResponse)
        {
            Id = id;
        }

        public Guid Id { get; }
    }

    /// <summary>Body of the import status answer.</summary>
    public class ImportStatusApiResponse
    {
        public Guid ImportItemId { get; set; }
        public ImportStatus Status { get; set; }
        public string Message { get; set; }
    }
}
