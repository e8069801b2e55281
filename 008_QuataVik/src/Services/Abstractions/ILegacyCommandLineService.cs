using System.Net.Http;
using Avalonia.Controls;
using Avalonia.Media;
using Newtonsoft.Json;
using Docnet.Core;
using iTextSharp.text.pdf;
using MsBox.Avalonia;
using Docnet.Core.Models;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Parses startup arguments into Data; LastError holds the return code to report when a call fails.
/// </summary>
public interface ILegacyCommandLineService
{
    ReturnValueFlag LastError { get; }
    bool TryProcessCommandLine(string[] args, ref Data mainData);
    bool TryGetMainParameters(ref Data mainData, ref string mainServer, ref string language);
}
