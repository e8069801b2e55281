/*
 * Wraps the argument parser and records in LastError the result of the most recent call. That is
 * the parser's own error when the command line fails, ErrorInitXmlData when server and language
 * cannot be read, and Ok on success.
 */
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyCommandLineService : ILegacyCommandLineService
{
    private readonly ILegacyCommandArgumentParser _parser;

    public LegacyCommandLineService(ILegacyCommandArgumentParser parser)
    {
        _parser = parser;
    }

    public bool TryProcessCommandLine(string[] args, ref Data mainData)
    {
        var processed = _parser.TryProcessCommandLine(args, ref mainData, out var error);
        LastError = processed
            ? ReturnValueFlag.Ok
            : error;
        return processed;
    }

    public bool TryGetMainParameters(ref Data mainData, ref string mainServer, ref string language)
    {
        // On failure, mainServer and language keep their incoming values, because they are
        // assigned only after success.
        if (!_parser.TryGetMainParameters(ref mainData, out var parsedMainServer, out var parsedLanguage))
        {
            LastError = ReturnValueFlag.ErrorInitXmlData;
            return false;
        }

        mainServer = parsedMainServer;
        language = parsedLanguage;
        LastError = ReturnValueFlag.Ok;
        return true;
    }

    public ReturnValueFlag LastError { get; private set; }
}
