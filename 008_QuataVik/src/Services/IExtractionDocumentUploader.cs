/*
 * Declares a single asynchronous, cancellable upload of an extraction document that returns an
 * outcome object rather than a flag.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Services;

internal interface IExtractionDocumentUploader
{
    Task<ExtractionDocumentUploadOutcome> UploadAsync(ExtractionDocumentUploadRequest request, CancellationToken token);
}
