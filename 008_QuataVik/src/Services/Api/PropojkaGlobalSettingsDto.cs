using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuataVik.Services.Api;

public class PropojkaGlobalSettingsDto
{
    private JToken? _maxFileMetadataJsonBytes;

    public bool UpdateEnabled { get; set; }

    public string? UpdateUrl { get; set; }

    /// <summary>
    /// A cap on how large a file's metadata document may grow.
    ///
    /// <para>Captured as a <see cref="JToken"/> rather than an <see cref="int"/>
    /// so the value can be given either as a JSON number or as a quoted string.</para>
    /// </summary>
    [JsonProperty("maxFileMetadataJsonBytes")]
    public JToken? MaxFileMetadataJsonBytes
    {
        get => _maxFileMetadataJsonBytes;
        // The setter marks presence even when it is given null, so a JSON null still counts as the
        // key being sent.
        set
        {
            HasMaxFileMetadataJsonBytes = true;
            _maxFileMetadataJsonBytes = value;
        }
    }

    /// <summary>
    /// Whether the key was set at all, as distinct from present with a value
    /// of zero.
    /// </summary>
    [JsonIgnore]
    public bool HasMaxFileMetadataJsonBytes { get; private set; }
}
