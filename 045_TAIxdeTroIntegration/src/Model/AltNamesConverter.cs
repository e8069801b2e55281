/*
 * Turns a list of AltName entries into name/value pairs in the same order; a null list makes
 * Select throw.
 */
using System.Collections.Generic;
using System.Linq;
using Processor.Interfaces.DTO.CertOperation.CreateCertificateRequest;

namespace TA.IxdeTro.Integration.Model;

public static class AltNamesConverter
{
    public static IList<KeyValuePair<string, string>> ConvertAltNames(this List<AltName> altNames)
    {
        return altNames
            .Select(q =>
                new KeyValuePair<string, string>(q.Name, q.Value)).ToList();
    }
}
