/*
 * Gives each screenshot attribute a name, its HTML, and a file name taken from the SHA-256 of that
 * HTML. Each instance is registered under that file name as it is constructed. GetText renders the
 * name as a markdown image that points at the same file name.
 */
using Manager;
using Manager.Attributes;
using ManagerServer.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ManagerServer.Attributes;

[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public abstract class ScreenshotAttribute : AbstractGuideAttribute
{
    /// <summary>
    /// Keyed by file name, so a later instance with identical HTML replaces the earlier one.
    /// </summary>
    public static Dictionary<string, ScreenshotAttribute> All = new();

    public string Name { get; init; }
    public string Html { get; init; }
    public string Sha256 { get; init; }

    public ScreenshotAttribute(string name, string html)
    {
        Name = name;
        Html = html;
        Sha256 = GetHashString(html);
        All[Sha256] = this;
    }

    public override string GetText(object owner)
    {
        var sb = new StringBuilder();

        // A Name of "A-B" gives "a — b", with each part looked up on its own.
        foreach (var n in Name.Split('-'))
        {
            if (sb.Length > 0) sb.Append(" — ");
            sb.Append(Strings.GetPropertyValue(n));
        }

        return $"![{sb.ToString()}]({Sha256})";
    }

    static byte[] GetHash(string inputString)
    {
        using (HashAlgorithm algorithm = SHA256.Create())
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
    }

    /// <summary>
    /// The result is the 32-byte digest as uppercase hex followed by ".png", so it is always 68
    /// characters long.
    /// </summary>
    static string GetHashString(string inputString)
    {
        var sb = new StringBuilder();

        foreach (var b in GetHash(inputString))
            sb.Append(b.ToString("X2"));

        sb.Append(".png");

        return sb.ToString();
    }
}
