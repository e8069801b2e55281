/*
 * Combines several patient-identifier extractors into one. The constructor sorts them once by
 * Order, and each call tries them in that sequence, returning the first non-null result, or null
 * if none fires or there are none.
 */
namespace QuataVik.Services;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

/// <summary>
/// <see cref="IPatientIdentifierExtractor"/> composite: runs the inner extractors in
/// <see cref="IPatientIdentifierExtractor.Order"/> and returns the first that fires.
/// </summary>
internal sealed class PatientIdentifierExtractorChain : IPatientIdentifierExtractor
{
    private readonly IPatientIdentifierExtractor[] _extractors;

    public PatientIdentifierExtractorChain(IEnumerable<IPatientIdentifierExtractor> extractors)
    {
        // OrderBy is stable, so extractors sharing an Order value keep their supplied sequence.
        _extractors = extractors.OrderBy(e => e.Order).ToArray();
    }

    /// <summary>
    /// The largest Order value, so this chain sorts after any other extractor it is ranked among.
    /// </summary>
    public int Order => int.MaxValue;

    public async Task<PatientIdentifierResult?> TryExtractAsync(string fileName, CancellationToken token)
    {
        foreach (IPatientIdentifierExtractor extractor in _extractors)
        {
            PatientIdentifierResult? result = await extractor.TryExtractAsync(fileName, token).ConfigureAwait(false);
            if (result is not null) return result;
        }
        return null;
    }
}
