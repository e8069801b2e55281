/*
 * Error codes with fixed explicit values from 1 to 16, and no member has the value 0. Because the
 * names are serialized as strings, renaming a member changes the JSON output.
 */
namespace TxCollector.Common.Errors
{
    public enum TxCollectorErrors
    {
        NotNormalParamets = 1,
        DataAlreadyExists = 2,
        DiagNumNotFound = 3,
        InvalidJson = 4,
        InvalidUnbind = 5,
        InvalidBind = 6,
        InvalidFileName = 7,
        RequestEntityToLarge = 8,
        ChunkMoreThanRequired = 9,
        UploadFileIdNotFound = 10,
        NotAllChunkUpload = 11,
        NotEqualSizesOfFile = 12,
        FileNameConflict = 13,
        ChunkAlreadyUpload = 14,
        ResultFileSizeNotEqual = 15,
        GeneralException = 16
    }
}
