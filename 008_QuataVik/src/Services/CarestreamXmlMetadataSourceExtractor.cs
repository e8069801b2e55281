/*
 * Reads an XML export of at most 262144 bytes into memory and streams it with XmlReader, keeping
 * its own stack of open element names. The first element must be trophy (any case), otherwise the
 * result is null. Its type and version attributes, the code and message of status elements, and
 * key/value pairs of parameter elements become metadata. Parameters directly inside patient are
 * stored bare and others as parent.key, and afterwards four bare keys are copied into identifiers.
 * Parse errors, depth and parameter limits add warnings but keep what was gathered, while read
 * failures and oversized files yield a one-warning result.
 */
using System.Xml;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Extractor for Carestream XML exports (<c>*.xml</c>) with a <c>trophy</c> root:
/// <c>&lt;trophy type="…" version="…"&gt;&lt;status code="…" message="…"/&gt;
/// &lt;patient&gt;&lt;parameter key="…" value="…"/&gt;…&lt;/patient&gt;&lt;/trophy&gt;</c>.
/// Structural only: <see cref="XmlReaderSettings"/> prohibit DTDs, resolve no external
/// entities, bound entity expansion, and the element depth and parameter count are capped.
/// Metadata also keeps the root/status attributes and bounded nested parameters; extraction
/// failures never surface document content in their diagnostics.
/// </summary>
internal sealed class CarestreamXmlMetadataSourceExtractor : IMetadataSourceExtractor
{
    internal const int MaxDocumentBytes = 262144;
    private const int MaxElementDepth = 16;
    private const int MaxParameterCount = 128;
    private const int MaxParameterKeyLength = 64;
    private const string Source = "xml";
    private const string RootElement = "trophy";
    private const string PatientElement = "patient";
    private const string StatusElement = "status";
    private const string ParameterElement = "parameter";

    public int Order => 15;
    public string SourceName => Source;

    public Task<MetadataExtractionResult> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        try
        {
            return Task.FromResult(Extract(fileName, token));
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Only cancellation of this token is rethrown; other exceptions, including stray
            // OperationCanceledException, become a redacted warning.
            throw;
        }
        catch (Exception)
        {
            return Task.FromResult(WarningResult("XML metadata extraction failed; details redacted."));
        }
    }

    private static MetadataExtractionResult? Extract(string fileName, CancellationToken token)
    {
        // The extension check ignores case; files that are not .xml return null unopened.
        if (!string.Equals(Path.GetExtension(fileName), ".xml", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // The extra byte exposes oversized files: a 300000-byte file fills all 262145 bytes and is
        // rejected below without being read further.
        byte[] buffer = new byte[MaxDocumentBytes + 1];
        int length = 0;
        try
        {
            using FileStream stream = new(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            while (length < buffer.Length)
            {
                token.ThrowIfCancellationRequested();
                int read = stream.Read(buffer, length, buffer.Length - length);
                if (read == 0)
                {
                    break;
                }
                length += read;
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception)
        {
            return WarningResult("XML document could not be read; details redacted.");
        }

        if (length > MaxDocumentBytes)
        {
            return WarningResult("XML document exceeds the raw-byte limit; metadata omitted.");
        }

        Dictionary<string, object?> metadata = new(StringComparer.Ordinal);
        Dictionary<string, string> identifiers = new(StringComparer.Ordinal);
        List<string> warnings = [];
        int parameterCount = 0;

        bool rootSeen = false;
        // A DOCTYPE throws XmlException, caught below as a warning. With no resolver, external
        // entities are not fetched, and entity expansion is capped at 1024 characters. The byte
        // limit is reused as the character cap, and CloseInput lets the reader close the memory
        // stream.
        XmlReaderSettings settings = new()
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            MaxCharactersFromEntities = 1024,
            MaxCharactersInDocument = MaxDocumentBytes,
            CloseInput = true
        };

        try
        {
            using MemoryStream memory = new(buffer, 0, length, writable: false);
            using XmlReader reader = XmlReader.Create(memory, settings);
            // The stack holds local names of open elements; its count is the current depth and
            // stack[^2] the parent of the current element.
            List<string> stack = [];
            while (reader.Read())
            {
                token.ThrowIfCancellationRequested();
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (stack.Count > 0)
                    {
                        stack.RemoveAt(stack.Count - 1);
                    }
                    continue;
                }

                // Text, CDATA and other non-element nodes are skipped; only start tags are pushed.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Pushing before the check means the seventeenth nested level triggers the warning
                // and stops reading, keeping earlier metadata.
                stack.Add(reader.LocalName);
                if (stack.Count > MaxElementDepth)
                {
                    warnings.Add("XML metadata nesting exceeds the depth limit; remaining elements omitted.");
                    break;
                }

                // Count 1 is only reached by the document element, so a non-trophy root returns
                // null immediately, even with metadata partly read.
                if (stack.Count == 1)
                {
                    if (!string.Equals(reader.LocalName, RootElement, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    rootSeen = true;
                    AddAttribute(metadata, "documentType", reader.GetAttribute("type"));
                    AddAttribute(metadata, "documentVersion", reader.GetAttribute("version"));
                    // A self-closing element produces no EndElement node, so it is popped here to
                    // keep the stack in step; the same holds at the end of the loop.
                    if (reader.IsEmptyElement)
                    {
                        stack.RemoveAt(stack.Count - 1);
                    }
                    continue;
                }

                // Status is matched at any depth, so a later status element overwrites the earlier
                // code and message.
                if (string.Equals(reader.LocalName, StatusElement, StringComparison.OrdinalIgnoreCase))
                {
                    AddAttribute(metadata, "statusCode", reader.GetAttribute("code"));
                    AddAttribute(metadata, "statusMessage", reader.GetAttribute("message"));
                }
                else if (string.Equals(reader.LocalName, ParameterElement, StringComparison.OrdinalIgnoreCase))
                {
                    string? key = reader.GetAttribute("key");
                    string? value = reader.GetAttribute("value");
                    // A parameter with either attribute missing or an unusable key is skipped and
                    // not counted; an empty value attribute is still stored.
                    if (key != null && value != null && IsUsableKey(key))
                    {
                        parameterCount++;
                        // The 129th counted parameter ends the loop, so at most 128 are stored.
                        if (parameterCount > MaxParameterCount)
                        {
                            warnings.Add("XML parameter count exceeds the limit; remaining parameters omitted.");
                            break;
                        }

                        // Count is at least 2 here because count 1 was handled above. For example,
                        // key "last_name" under patient is stored as "last_name", under study as
                        // "study.last_name", using the parent name as written.
                        string parent = stack[^2];
                        string nested = string.Equals(parent, PatientElement, StringComparison.OrdinalIgnoreCase)
                            ? key
                            : parent + "." + key;
                        metadata[nested] = value;
                    }
                }

                if (reader.IsEmptyElement)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
            }
        }
        catch (XmlException)
        {
            warnings.Add("XML document is malformed or exceeds the depth limit; details redacted.");
        }

        if (!rootSeen)
        {
            return null;
        }

        // Bare keys come only from parameters directly inside a patient element, at any depth;
        // blank values fill no identifier.
        AddCandidate(identifiers, metadata, "last_name", "LastName");
        AddCandidate(identifiers, metadata, "first_name", "FirstName");
        AddCandidate(identifiers, metadata, "birth_date", "BirthDate");
        AddCandidate(identifiers, metadata, "internal_id", "InternalId");

        return new MetadataExtractionResult(Source, identifiers, metadata, warnings);
    }

    /// <summary>
    /// Null or whitespace attributes add nothing; stored values are trimmed.
    /// </summary>
    private static void AddAttribute(IDictionary<string, object?> metadata, string key, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            metadata[key] = value.Trim();
        }
    }

    private static void AddCandidate(
        IDictionary<string, string> identifiers,
        IReadOnlyDictionary<string, object?> metadata,
        string metadataKey,
        string candidateKey)
    {
        if (metadata.TryGetValue(metadataKey, out object? value)
            && value is string text
            && !string.IsNullOrWhiteSpace(text))
        {
            identifiers[candidateKey] = text.Trim();
        }
    }

    /// <summary>
    /// Accepts 1 to 64 characters of letters, digits, '-', '.' and '_'; keys with spaces or other
    /// symbols are dropped.
    /// </summary>
    private static bool IsUsableKey(string key)
    {
        if (key.Length > MaxParameterKeyLength || key.Length == 0)
        {
            return false;
        }
        foreach (char ch in key)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '-' && ch != '.' && ch != '_')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The warning-only result carries empty identifier and metadata dictionaries and no document
    /// content.
    /// </summary>
    private static MetadataExtractionResult WarningResult(string warning) =>
        new(Source,
            new Dictionary<string, string>(StringComparer.Ordinal),
            new Dictionary<string, object?>(StringComparer.Ordinal),
            new[] { warning });
}
