/*
 * Wraps the text as attributes of a synthetic datainfo element and reads server and lang from it.
 * Any XML parse error returns false with both outputs empty.
 */
using System.Xml.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyDataEnvelopeParser : ILegacyDataEnvelopeParser
{
    private const string _serverNameAttr = "server";
    private const string _languageNameAttr = "lang";

    public bool TryGetMainParameters(string dataText, out string mainServer, out string language)
    {
        mainServer = string.Empty;
        language = string.Empty;

        try
        {
            var xmlData = XElement.Parse($"<datainfo {dataText}></datainfo>");
            mainServer = xmlData.Attribute(_serverNameAttr)?.Value ?? string.Empty;
            // A missing lang defaults to "cs-CZ", so success depends on a non-blank server, but a
            // lang that is present and blank still fails.
            language = xmlData.Attribute(_languageNameAttr)?.Value ?? "cs-CZ";

            return !string.IsNullOrWhiteSpace(mainServer) && !string.IsNullOrWhiteSpace(language);
        }
        catch
        {
            return false;
        }
    }
}
