/*
 * Resolves a patient identifier for a file by asking the bridge client, using only the file name
 * part of the path. Resolved ids are kept in a static dictionary shared by every instance, stamped
 * with the time from the injected TimeProvider. A cache hit within the TTL skips the bridge call.
 * When nothing resolves, null is returned.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services
{
    /// <summary>
    /// First extractor in the VaTech pipeline. Stays file-based (no DICOM bytes) and asks the
    /// VaTech bridge for the patient's PersonalId.
    ///
    /// Caches positives by file name for 6 hours.
    ///
    /// Negative results are not cached: a missing PersonalId now might be present later.
    /// </summary>
    internal sealed class VaTechPatientIdentifierExtractor : IPatientIdentifierExtractor
    {
        private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Keys compare ignoring case, so "Scan.dcm" and "scan.dcm" share an entry; entries are
        /// only overwritten, never removed here.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string Id, DateTime ResolvedUtc)> VaTechIdCache
            = new(StringComparer.OrdinalIgnoreCase);
        private static readonly TimeSpan VaTechIdCacheTtl = TimeSpan.FromHours(6);

        private readonly VaTechBridgeClient _bridge;
        private readonly TimeProvider _timeProvider;

        public VaTechPatientIdentifierExtractor(VaTechBridgeClient bridge, TimeProvider timeProvider)
        {
            _bridge = bridge;
            _timeProvider = timeProvider;
        }

        // Runs first.
        public int Order => 0;

        public async Task<PatientIdentifierResult?> TryExtractAsync(string fileName, CancellationToken token)
        {
            // Directories are dropped, so files with the same name in different folders share one
            // cache entry.
            var fileNameOnly = Path.GetFileName(fileName);

            // The check uses <=, so an entry exactly 6 hours old still hits; once older, the
            // bridge is asked again and a success overwrites it.
            if (!string.IsNullOrWhiteSpace(fileNameOnly)
                && VaTechIdCache.TryGetValue(fileNameOnly, out var cached)
                && _timeProvider.GetUtcNow().UtcDateTime - cached.ResolvedUtc <= VaTechIdCacheTtl
                && !string.IsNullOrWhiteSpace(cached.Id))
            {
                // Cached hits carry null response JSON, unlike fresh bridge results.
                return new PatientIdentifierResult(cached.Id, null);
            }

            // Any exception, including cancellation through the token, becomes a logged null
            // result.
            try
            {
                var result = await _bridge.TryResolvePersonalIdAsync(fileNameOnly, token).ConfigureAwait(false);
                if (result.Success && !string.IsNullOrWhiteSpace(result.PersonalId))
                {
                    // Blank names still reach the bridge but are never cached.
                    if (!string.IsNullOrWhiteSpace(fileNameOnly))
                    {
                        VaTechIdCache[fileNameOnly] = (result.PersonalId!, _timeProvider.GetUtcNow().UtcDateTime);
                    }
                    return new PatientIdentifierResult(result.PersonalId!, result.ResponseJson);
                }

                Log.Debug("VaTech: PersonalId not resolved. File={File} ResultSuccess={Success} Err={Err}",
                    fileNameOnly, result.Success, result.Error);
            }
            catch (Exception ex)
            {
                // Don't propagate bridge errors up.
                Log.Debug(ex, "VaTech: lookup failed. File={File}", fileName);
            }

            return null;
        }
    }
}
