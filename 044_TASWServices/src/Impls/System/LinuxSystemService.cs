/*
 * Reports whether a MIME handler is registered for a file extension on Linux by scanning
 * mimeinfo.cache files. The per-user applications directory under the home folder is checked
 * first, then the system-wide one. Only extensions listed in SupportExtensions can be checked; any
 * other extension throws. Setting associations and rebooting throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.SW.Services.Impls.System.Base;

namespace TA.SW.Services.Impls.System;

/// <inheritdoc />
public class LinuxSystemService : SystemService
{
    private const string MimeInfoCacheFilename    = "mimeinfo.cache";
    private const string UsrApplicationPath       = "/usr/share/applications";
    private const string IndividualUserApplicationPath = "$HOME/.local/share/applications";

    /// <summary>
    /// Maps each checkable extension to the MIME type looked up in the cache; keys match
    /// case-sensitively, so ".PDF" or "pdf" is rejected.
    /// </summary>
    private static readonly Dictionary<string, string> SupportExtensions = new Dictionary<string, string>
    {
        {".pdf", "application/pdf"}
    };
    
    public LinuxSystemService(ILogger<LinuxSystemService> logger, IServiceProviderAdapter serviceProviderAdapter) : base(logger, serviceProviderAdapter)
    {
    }

    /// <inheritdoc />
    public override bool IsFileExtensionAssociationExists(string extension)
    {
        Logger.LogInformation("Пытаемся получить информацию об ассоциации с расширением " + extension);
        if (string.IsNullOrWhiteSpace(extension))
            throw new ArgumentException(nameof(extension));

        if (!SupportExtensions.TryGetValue(extension, out var mimeType))
        {
            throw new ArgumentException("Неподдерживаемое расширение", nameof(extension));
        }

        // $HOME is expanded by hand from the HOME variable, since Path.Combine does not expand it.
        var individualUserApplicationPath =
            IndividualUserApplicationPath.Replace("$HOME", Environment.GetEnvironmentVariable("HOME"));

        // Short-circuits, so the system-wide cache is read only when the per-user one has no
        // match.
        return CheckAssociation(mimeType, Path.Combine(individualUserApplicationPath, MimeInfoCacheFilename)) 
               || CheckAssociation(mimeType, Path.Combine(UsrApplicationPath, MimeInfoCacheFilename));
    }

    /// <inheritdoc />
    public override bool CanChangeFileAssociation()
    {
        Logger.LogInformation("Проверяем возможность изменения ассоциации");
        return true;
    }

    /// <inheritdoc />
    public override void SetFileExtensionAssociation(string extension, string softwareProgramId)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    protected override void RebootOS()
    {
        throw new NotImplementedException();
    }

    private bool CheckAssociation(string needMimeType, string mimeInfoCachePath)
    {
        Logger.LogInformation("Ищем ассоциацию по пути [" + mimeInfoCachePath + "]");
        // A missing file counts as no association. A line matches only if it starts with the MIME
        // type followed by '=' and ends with ';', as in "application/pdf=viewer.desktop;".
        return File.Exists(mimeInfoCachePath) &&
               File.ReadLines(mimeInfoCachePath).Any(line => Regex.IsMatch(line, $"^{needMimeType}=.*?;$"));
    }
}
