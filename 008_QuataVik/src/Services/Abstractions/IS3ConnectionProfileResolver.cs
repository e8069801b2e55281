/*
 * Declares a try-pattern resolution of an S3 connection profile that returns both the profile and
 * an error string as out parameters.
 */
using Minio;

namespace QuataVik.Services.Abstractions;

public interface IS3ConnectionProfileResolver
{
    bool TryResolve(out S3ConnectionProfile profile, out string error);
}
