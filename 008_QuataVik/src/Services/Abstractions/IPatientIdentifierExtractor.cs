/*
 * Declares an extractor that tries to read a patient identifier from a file name, with an integer
 * Order.
 */
namespace QuataVik.Services.Abstractions;

public interface IPatientIdentifierExtractor
{
    int Order { get; }
    Task<PatientIdentifierResult> TryExtractAsync(string fileName, CancellationToken token);
}
